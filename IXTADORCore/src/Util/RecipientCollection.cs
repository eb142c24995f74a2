/*
 * Holds mail recipients and marshals them into one unmanaged block of MapiRecipDesc structures.
 * Recipient stores an address, an optional display name and a recipient type, which defaults to
 * To, and converts itself into that struct. RecipientCollection is a typed CollectionBase whose
 * Add overloads each build a Recipient. InteropRecipientCollection allocates one HGlobal block and
 * writes the structs into it in collection order. It must be disposed, which destroys the structs
 * and frees the block.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ValbeLia.IxtadorCore.Util
{
  public class Recipient
  {
    public string address;
    public string displayName;
    public MapiMailMessage.RecipientType recipientType = MapiMailMessage.RecipientType.To;

    public Recipient(string address) 
    { 
      this.address = address; 
    }

    public Recipient(string address, string displayName) 
    { 
      this.address = address; 
      this.displayName = displayName; 
    }

    public Recipient(string address,MapiMailMessage.RecipientType recipientType) 
    { 
      this.address = address;
      this.recipientType = recipientType; 
    }

    public Recipient(string address, string displayName, MapiMailMessage.RecipientType recipientType) 
    { 
      this.address = address;
      this.displayName = displayName;
      this.recipientType = recipientType; 
    }

    internal MapiMailMessage.MapiHelperInterop.MapiRecipDesc GetInteropRepresentation()
    {
      MapiMailMessage.MapiHelperInterop.MapiRecipDesc recipient = new MapiMailMessage.MapiHelperInterop.MapiRecipDesc();
      // Without a display name, the address is sent as Name and Address stays unset; with one,
      // both fields are filled.
      if (displayName==null) recipient.Name = address;
      else 
      {
        recipient.Name = displayName;
        recipient.Address = address;
      }
      // The struct receives the enum's numeric value.
      recipient.RecipientClass = (int) recipientType;
      return recipient;
    }
  }

  public class RecipientCollection : CollectionBase
  {
    public void Add(Recipient value) 
    {
      List.Add(value); 
    }

    public void Add(string address) 
    {
      Add(new Recipient(address)); 
    }

    public void Add(string address, string displayName) 
    {
      Add(new Recipient(address, displayName));
    }

    public void Add(string address, MapiMailMessage.RecipientType recipientType) 
    {
      Add(new Recipient(address, recipientType)); 
    }

    public void Add(string address, string displayName, MapiMailMessage.RecipientType recipientType) 
    {
      Add(new Recipient(address, displayName, recipientType)); 
    }

    public Recipient this[int index] 
    { 
      get 
      {
        return (Recipient) List[index];
      }
    }

    internal InteropRecipientCollection GetInteropRepresentation()
    {
      // The caller owns the result and must Dispose it. Because it is a struct, copies share one
      // handle, so only one copy may be disposed.
      return new InteropRecipientCollection(this); 
    }

    //
    //  INTEROP RECIPIENT COLLECTION
    //
    //
    internal struct InteropRecipientCollection: IDisposable
    {
      public InteropRecipientCollection(RecipientCollection outer)
      {
        this.count = outer.Count;
        // An empty collection keeps a zero handle, and Dispose then does nothing.
        if (this.count == 0)
        {
          this.handle = IntPtr.Zero; return;
        }
        int size = Marshal.SizeOf(typeof (MapiMailMessage.MapiHelperInterop.MapiRecipDesc));
        // With a struct of s bytes, 3 recipients take 3*s bytes at offsets 0, s and 2s. The long
        // cast allows that offset arithmetic on any pointer size.
        this.handle = Marshal.AllocHGlobal(this.count*size);
        long ptr = (long) handle;
        foreach (object r in outer)
        {
          // The false argument is used because the freshly allocated memory holds no earlier
          // structure to free first.
          Marshal.StructureToPtr(((Recipient) r).GetInteropRepresentation(), (IntPtr) ptr, false);
          ptr += size;
        } 
      }

      public IntPtr Handle
      {
        get 
        {
          return handle;
        }
      }

      public void Dispose()
      {
        if (this.handle != IntPtr.Zero)
        {
          Type type = typeof (MapiMailMessage.MapiHelperInterop.MapiRecipDesc);
          int size = Marshal.SizeOf(type);
          long ptr = (long) handle;
          for (int i = 0; i < count; i++)
          {
            // Frees any unmanaged data the marshaler made for each struct's fields. This must come
            // before FreeHGlobal, because the pointers to that data live in the block.
            Marshal.DestroyStructure((IntPtr) ptr, type);	
            ptr += size;
          }
          Marshal.FreeHGlobal(this.handle);
          // Resetting the handle and count makes a second Dispose on this instance do nothing.
          this.handle = IntPtr.Zero;
          this.count = 0;
        }
      }

      IntPtr handle;
      int count;
    }
  }
}

using System.Collections;
using System.Collections.Generic;

namespace ValbeLia.IxtadorCoreReporting.Model
{
  /// <summary>
  /// Represents a collection of Report Components
  /// </summary>
  [System.Serializable]
  public class ComponentCollection : IList<Component>
  {
    #region Private
    /// <summary>
    /// Stored untyped, so AddRange can insert non-Component items that later fail the cast in the
    /// indexer and enumerator.
    /// </summary>
    private readonly ArrayList components;
    #endregion

    #region Constructors
    /// <summary>
    /// Constructor for the ComponentCollection
    /// </summary>
    public ComponentCollection()
    {
      components = new ArrayList();
    }

    /// <summary>
    /// Constructor for the ComponentCollection that takes an array of Components as an argument.  The array will initialize the components List.
    /// </summary>
    /// <param name="initializingComponents">array of Components to initialize the components List.</param>
    public ComponentCollection(Component[] initializingComponents) : this()
    {
      // A null array throws from ArrayList.AddRange.
      components.AddRange(initializingComponents);
    }

    /// <summary>
    /// Add a range of components to the components List
    /// </summary>
    /// <param name="c">Collection of components to add</param>
    public virtual void AddRange(ICollection c)
    {
      components.AddRange(c);
    }
    #endregion

    #region Public Implementation
    /// <summary>
    /// Enumerator that enumerates the components
    /// </summary>
    public IEnumerator<Component> GetEnumerator()
    {
      // The cast to Component happens per item here, so a foreign item throws only when reached.
      foreach (Component component in components)
      {
        yield return component;
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      // The non-generic enumerator does not cast and yields whatever was added.
      return components.GetEnumerator();
    }

    /// <summary>
    /// Get the index of the Component in this collection
    /// </summary>
    /// <param name="item">The component whose index you are asking for</param>
    /// <returns>index into collection of item</returns>
    public int IndexOf(Component item)
    {
      return components.IndexOf(item);
    }

    /// <summary>
    /// Insert the given component at the specified index
    /// </summary>
    /// <param name="index">the index at which to insert</param>
    /// <param name="item">the component to insert</param>
    public void Insert(int index, Component item)
    {
      components.Insert(index, item);
    }

    /// <summary>
    /// Remove the component found at the given index
    /// </summary>
    /// <param name="index">index at which to remove the component</param>
    public void RemoveAt(int index)
    {
      components.RemoveAt(index);
    }

    /// <summary>
    /// Accessor to get/set the component at the provided index
    /// </summary>
    /// <param name="index">the index to the component</param>
    /// <returns>the component at the provided index</returns>
    public Component this[int index]
    {
      get { return (Component)components[index]; }
      set { components[index] = value; }
    }

    /// <summary>
    /// Add a Component to the component collection
    /// </summary>
    /// <param name="item">component to add</param>
    public void Add(Component item)
    {
      components.Add(item);
    }

    /// <summary>
    /// Clear the components from the collection
    /// </summary>
    public void Clear()
    {
      components.Clear();
    }

    /// <summary>
    /// Does the collection contain the given item
    /// </summary>
    /// <param name="item">the component to look for in the collection</param>
    /// <returns>true if it contains the component, false otherwise</returns>
    public bool Contains(Component item)
    {
      return components.Contains(item);
    }

    /// <summary>
    /// Copy the components to an Array
    /// </summary>
    /// <param name="array">The target array to copy into</param>
    /// <param name="arrayIndex">index into the targae array at which to start the copy</param>
    public void CopyTo(Component[] array, int arrayIndex)
    {
      components.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Get the number of components in the collection
    /// </summary>
    public int Count
    {
      get { return components.Count; }
    }

    /// <summary>
    /// Is the collection read only
    /// </summary>
    public bool IsReadOnly
    {
      // Always false for the ArrayList created in the constructor.
      get { return components.IsReadOnly; }
    }

    /// <summary>
    /// Remove the component reference from the collection, if it exists
    /// </summary>
    /// <param name="item">the component to remove</param>
    public bool Remove(Component item)
    {
      // Contains and Remove both use Equals, so only the first matching item is removed.
      if (this.components.Contains(item))
      {
        this.components.Remove(item);
        return true;
      }
      
      return false;
    }
    #endregion
  }
}

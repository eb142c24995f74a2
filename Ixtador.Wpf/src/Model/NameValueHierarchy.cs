/*
 * A tree node holding a name, display name, value and child nodes, built from a NameValuePair tree
 * and saved to or loaded from XML files. The parameterless constructor watches PropertyChanged and
 * appends each change of a property marked IsTrackChanges to ValueChanges. Copy fills matching
 * properties from a NameValuePair and turns a NameValuePairList value into child nodes. A static
 * lock lets only one file read or write of this type run at a time.
 */
using System;
using System.ComponentModel;
using System.IO;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Reflection;
using ValbeLia.IxtadorCore.Xml;
using Ixtador.Wpf.Attributes;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Ixtador.Wpf.Model
{
    public class NameValueHierarchy : BaseModel
    {
        public NameValueHierarchy() 
        {
            valueChanges = new NameValuePairList();
            // The value is read back through reflection after the change, so every raised change
            // adds an entry; setting IsSelected to true and then false adds two.
            PropertyChanged += (s,e) =>
            {
                var p=typeof (NameValueHierarchy).GetProperty(e.PropertyName);
                if (p!=null && p.HasAttribute(typeof(IsTrackChangesAttribute)))
                {
                    ValueChanges.Add(new NameValuePair { Name = e.PropertyName, Value = p.GetValue(s) });
                }
            };
        }
        /// <summary>
        /// Unlike the parameterless constructor, this one attaches no tracking handler and leaves
        /// ValueChanges unset unless Copy assigns it.
        /// </summary>
        public NameValueHierarchy(NameValuePair nvp)
        {
            Copy(nvp);
        }

        private string name;
        [IsTrackChanges]
        public string Name
        {
            get => name;
            set
            {
                if (name == value)
                    return;

                name = value;
                RaisePropertyChanged(nameof(Name));
                // DisplayName follows Name only while it is null or empty: setting Name to "a"
                // sets DisplayName to "a", but a later Name "b" leaves it "a".
                if (string.IsNullOrEmpty(DisplayName))
                    DisplayName = value;

            }
        }

        private string displayName;
        public string DisplayName
        {
            get => displayName;
            set
            {
                if (displayName == value)
                    return;
            
                displayName = value;
                RaisePropertyChanged(nameof(DisplayName));
            }
        }

        private object objectValue;
        [IsTrackChanges]
        [XmlIgnore]
        public object Value
        {
            get => objectValue;
            set
            {
                // This compares object references, so assigning the integer 5 twice compares two
                // separate boxes and raises the change both times.
                if (objectValue == value)
                    return;

                objectValue = value;
                RaisePropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Reading formats Value as text, giving an empty string for null; writing stores the
        /// string itself, so an int 5 read and written back becomes the string "5".
        /// </summary>
        public string ValueString
        { 
            get => $"{Value}";
            
            set => Value = value;
        }

        /// <summary>
        /// New nodes start expanded.
        /// </summary>
        private bool isExpanded = true;
        [IsTrackChanges]
        [XmlIgnore]
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded == value)
                    return;

                isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }

        private bool isEnabled;
        [IsTrackChanges]

        [XmlIgnore]
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;

                isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        private bool isSelected;
        [IsTrackChanges]
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                    return;

                isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }


        private int order;
        [IsTrackChanges]
        public int Order
        {
            get => order;
            set
            {
                if (order == value)
                    return;

                order = value;
                RaisePropertyChanged(nameof(Order));
            }
        }

        private NameValueHierarchyList items = new NameValueHierarchyList();
        public NameValueHierarchyList Items
        {
            get => items;
            set
            {
                if (items == value)
                    return;

                items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        private NameValuePairList valueChanges;
        public NameValuePairList ValueChanges
        {
            get => valueChanges;
            set
            {
                if (valueChanges == value)
                    return;

                valueChanges = value;
                RaisePropertyChanged(nameof(ValueChanges));
            }
        }

        /// <summary>
        /// Copies each public property of item whose name and exact type match one here, going
        /// through the setters so change notifications are raised.
        /// </summary>
        public void Copy(NameValuePair item)
        {
            //copy matching properties;
            foreach (var p in item.GetType().GetProperties())
            {
                var t = GetType().GetProperty(p.Name);
                if (t != null && p.PropertyType == t.PropertyType)
                    t.SetValue(this, p.GetValue(item));
            }
            if (item.Value != null && item.Value is NameValuePairList)
            {
                // The previous children are discarded and replaced by a new list built recursively
                // from the child pairs.
                Items = new NameValueHierarchyList();
                foreach (var child in (NameValuePairList)item.Value)
                {
                    Items.Add(new NameValueHierarchy(child));
                    // Sorting by Order after each insertion keeps the children ordered by Order at
                    // every step.
                    Items.Sort(x => x.Order);
                }
            }
        }

        /// <summary>
        /// Numbers the direct children from 1 by their current position; three children get 1, 2
        /// and 3.
        /// </summary>
        public void Reorder()
        {
            for (var i = 0; i < Items.Count; i++)
            {
                Items[i].Order = i + 1;
            }
        }

        /// <summary>
        /// Static, so the lock is shared by every instance and both load methods.
        /// </summary>
        private static readonly object _serializeLock = new object();
        public static NameValueHierarchy Deserialize(DirectoryInfo directory)
        {
            lock (_serializeLock)
                return XmlDeserializer.ObjectFromFile(typeof(NameValueHierarchy), directory) as NameValueHierarchy;
        }

        public static NameValueHierarchy Deserialize(FileInfo file)
        {
            lock (_serializeLock)
                return XmlDeserializer.ObjectFromFile(typeof(NameValueHierarchy), file) as NameValueHierarchy;
        }

        public void Serialize(DirectoryInfo directory)
        {
            lock (_serializeLock)
                XmlSerializer.ObjectToFile(this, directory);
        }

        public void Serialize(FileInfo file)
        {
            lock (_serializeLock)
                XmlSerializer.ObjectToFile(this, file);
        }

        public override string ToString()
        {
            // Returns an empty string instead of null when no name is set.
            return Name ?? "";
        }
    }
}

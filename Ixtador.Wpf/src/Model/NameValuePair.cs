using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ValbeLia.IxtadorCore.Xml;

namespace Ixtador.Wpf.Model
{
    /// <summary>
    /// Provides a name/value pair with additional presentation properties.
    /// </summary>
    public class NameValuePair : BaseModel
    {
        public NameValuePair()
        { }
        /// <summary>
        /// Builds a display pair from a hierarchy node by copying the properties that match by name
        /// and type.
        /// </summary>
        public NameValuePair(NameValueHierarchy hierarchy)
        {
            Copy(hierarchy);
        }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index 
        {
            get
            {
                return index;
            }
            set
            {
                if (index == value) { return; }
                index = value;
                RaisePropertyChanged("Index");
            }
        }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public string ID
        {
            get
            {
                return id;
            }
            set
            {
                if (id == value) { return; }
                id = value;
                RaisePropertyChanged("ID");
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Reference or value comparison of strings: setting the same text raises nothing.
                if (name == value) { return; }
                name = value;
                RaisePropertyChanged("Name");

                // DisplayName follows Name only while it is null or empty. Once it has text, later
                // renames leave it unchanged.
                if (String.IsNullOrEmpty(DisplayName))
                {
                    DisplayName = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                if (displayName == value) { return; }
                displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Gets or sets the value's type name.
        /// </summary>
        public string TypeName
        {
            get
            {
                return typeName;
            }
            set
            {
                if (typeName == value) { return; }
                typeName = value;
                RaisePropertyChanged("TypeName");
            }
        }

        /// <summary>
        /// Gets or sets the name/value pair's Value.
        /// </summary>
        public object Value
        {
            get
            {
                return objectValue;
            }
            set
            {
                // Reference comparison on object: a boxed number equal to the current one still
                // counts as a change and raises the event.
                if (objectValue == value) { return; }
                objectValue = value;
                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets whether the name/value pair is currently active (highlighted)
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected == value) { return; }
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets whether the name/value pair is enabled (the user can interact with this)
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                if (isEnabled == value) { return; }
                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Gets whether the name/value pair is visible (the user can view this)
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                if (isVisible == value) { return; }
                isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Gets or sets the name/value pair's timestamp.
        /// </summary>
        public DateTime? Timestamp
        {
            get
            {
                return timestamp;
            }
            set
            {
                if (timestamp == value) { return; }
                timestamp = value;
                RaisePropertyChanged("Timestamp");
            }
        }

        /// <summary>
        /// Value formats with its own ToString. For a list this is the type name, not its contents.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} : {1}", Name, Value);
        }

        /// <summary>
        /// Copies by reflection every public property of the node that this class also has with the
        /// same name and exact type. Properties that differ in type are skipped silently.
        /// </summary>
        private void Copy(NameValueHierarchy item)
        {
            var props = item.GetType().GetProperties();

            foreach (var prop in props)
            {
                var propLocal = GetType().GetProperty(prop.Name);

                // Property order follows reflection order, so Name may be set before DisplayName.
                // An empty DisplayName is then filled from Name, and a copied non-empty
                // DisplayName replaces it.
                if (propLocal != null && prop.PropertyType == propLocal.PropertyType)
                {
                    propLocal.SetValue(this, prop.GetValue(item));
                }
            }

            // Runs last, so any Value copied above is replaced by the node's child list.
            Value = item.Items;
        }

        int index;
        string id;
        string name;
        string displayName;
        string typeName;
        object objectValue;
        bool isSelected;
        bool isEnabled;
        /// <summary>
        /// New pairs start visible.
        /// </summary>
        bool isVisible = true;
        /// <summary>
        /// The timestamp is the construction time, both for deserialized pairs and for pairs built
        /// from a node, unless it is overwritten later.
        /// </summary>
        DateTime? timestamp = DateTime.Now;
    }

    public class NameValuePairList :
        ObservableCollection<NameValuePair>
    {
        public NameValuePairList()
        { }

        /// <summary>
        /// Keeps each item's Index, since the items may still belong to another list.
        /// </summary>
        public NameValuePairList(System.Collections.Generic.IEnumerable<NameValuePair> lst)
            : base(lst)
        {
        }

        public NameValuePairList Selected
        {
            // The returned list is new, but it holds the same pair objects, with their Index in
            // this list.
            get { return new NameValuePairList(this.Where(x => x.IsSelected).OrderBy(x => x.Index)); }
        }
        /// <summary>
        /// Like Selected, the same pair objects with their Index in this list.
        /// </summary>
        public NameValuePairList Unselected
        {
            get { return new NameValuePairList(this.Where(x => !x.IsSelected).OrderBy(x => x.Index)); }
        }

        /// <summary>
        /// Index counts from 0 within each call, not from the current Count.
        /// </summary>
        public void AddRange(System.Collections.Generic.IEnumerable<NameValuePair> lst)
        {
            int i = 0;
            foreach(NameValuePair nvp in lst)
            {
                nvp.Index = i++;
                Add(nvp);
            }
        }

        private static readonly object serializeLock = new object();
        public static NameValuePairList Deserialize(DirectoryInfo directory)
        {
            // The file name is the class name plus ".xml", so both overloads agree with
            // Serialize(DirectoryInfo).
            return Deserialize(new FileInfo(directory.FullName + "\\" + typeof(NameValuePairList).Name + ".xml"));
        }

        public static NameValuePairList Deserialize(FileInfo file)
        {
            lock(serializeLock)
            {
                NameValuePairList nvl = new NameValuePairList();

                // A missing file yields an empty list, not null. A file of the wrong type yields
                // null because of the as-cast.
                if (file.Exists)
                {
                    nvl = XmlDeserializer.ObjectFromFile(typeof(NameValuePairList), file) as NameValuePairList;
                }

                return nvl;
            }
        }
        /// <summary>
        /// Builds the same path as Deserialize(DirectoryInfo) and takes the lock through
        /// Serialize(FileInfo).
        /// </summary>
        public void Serialize(DirectoryInfo directory)
        {
            FileInfo file = new FileInfo(directory.FullName + "\\" + typeof(NameValuePairList).Name + ".xml");

            Serialize(file);
        }
        public void Serialize(FileInfo file)
        {
            lock(serializeLock)
            {
                XmlSerializer.ObjectToFile(this, file);
            }
        }

        /// <summary>
        /// Sets the flag on every item, which raises IsEnabled changes only for items whose value
        /// actually differs.
        /// </summary>
        public void SetEnabled(bool value)
        {
            foreach (NameValuePair nvp in this)
            {
                nvp.IsEnabled = value;
            }
        }
    }
}

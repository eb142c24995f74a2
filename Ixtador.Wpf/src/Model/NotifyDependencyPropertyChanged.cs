using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Serialization;

namespace Ixtador.Wpf.Model
{
    /// <summary>
    /// Dirty tracking walks public properties by reflection. It follows nested instances of this
    /// type and any IEnumerable&lt;object&gt; value, and keeps no record of visited objects, so the
    /// object graph must be free of cycles.
    /// </summary>
    [Serializable]
    public class NotifyDependencyPropertyChanged
        : NotifyDependencyObject, System.ComponentModel.INotifyPropertyChanged
    {
        private static readonly string IsReadOnlyPropertyName =
            GetPropertyName<NotifyDependencyPropertyChanged>(x => x.IsReadOnly);

        private static readonly string IsDirtyPropertyName =
            GetPropertyName<NotifyDependencyPropertyChanged>(x => x.IsDirty);

        // flag indicating if the property is read-only
        private bool isReadOnlyPropety;

        // flag indicating if the property or any sub-property has been modified
        private bool isDirtyProperty;

        /// <summary>
        /// New instances count as unsaved until ResetIsDirty runs. XmlSerializer also calls this
        /// constructor and both flags are excluded from XML, so deserialized records start dirty
        /// too.
        /// </summary>
        public NotifyDependencyPropertyChanged()
        {
            IsDirty = true;
        }

        [XmlIgnore]
        public bool IsReadOnly
        {
            get { return isReadOnlyPropety; }
            set
            {
                if (isReadOnlyPropety == value)
                {
                    return;
                }

                isReadOnlyPropety = value;

                PostPropertyChanged(IsReadOnlyPropertyName);
            }
        } // IsReadOnly

        [XmlIgnore]
        public bool IsDirty
        {
            get { return isDirtyProperty; }
            set
            {
                if (isDirtyProperty == value)
                {
                    return;
                }

                isDirtyProperty = value;

                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(IsDirtyPropertyName));
            }
        } // IsDirty

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public static string GetPropertyName<T>(Expression<Func<T, object>> propertyExpression)
        {
            return PropertyName.GetPropertyName(propertyExpression);
        }

        protected void PostPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        protected override void OnDependencyPropertyChanged(string propertyName)
        {
            PostPropertyChanged(propertyName);
        }

        /// <summary>
        /// Equal values, compared with static Equals so nulls are handled, return false without
        /// touching IsDirty or raising an event.
        /// </summary>
        protected bool SetPropertyValue<T>(ref T property, T newValue, string propertyName)
        {
            // check if new value is the same as the old value
            if (Equals(property, newValue))
            {
                return false;
            }

            // update the property value
            IsDirty = true;
            // The field is stored after the IsDirty notification, so a handler of that change
            // still reads the old value.
            property = newValue;

            // post a notification that this property has changed
            PostPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        ///     Resets the status of this property and any sub-properties to clean.
        /// </summary>
        public void ResetIsDirty()
        {
            ResetIsDirty(this);
        }

        private void ClearListItemsDirty(IEnumerable<object> list)
        {
            var l = list as IList<object> ?? list.ToList();
            for (var i = 0; i < l.Count(); i++)
            {
                var item = l[i];
                if (item is NotifyDependencyPropertyChanged)
                {
                    ResetIsDirty((NotifyDependencyPropertyChanged) item);
                }
                else if (item is IEnumerable<object>)
                {
                    // Nested lists are followed only when they are IEnumerable<object>. A
                    // List<int> or a string is not, so it is skipped.
                    ClearListItemsDirty((IEnumerable<object>) item);
                }
            }
        }

        /// <summary>
        ///     Resets the IsDirty flag for this property and any sub-properties.
        /// </summary>
        /// <param name="property">Property that implements NotifyDependencyPropertyChanged to be checked.</param>
        protected void ResetIsDirty(NotifyDependencyPropertyChanged property)
        {
            // The parent is cleared before its children, so its IsDirty notification fires first.
            property.IsDirty = false;

            foreach (var info in property.GetType().GetProperties())
            {
                // Indexers are skipped because GetValue with no index arguments throws for them.
                if (info.GetIndexParameters().Any())
                {
                    continue;
                }

                var child = info.GetValue(property, null) as NotifyDependencyPropertyChanged;
                if (child == null)
                {
                    // check if this property is a list
                    var list = info.GetValue(property, null) as IEnumerable<object>;
                    if (list != null)
                    {
                        // The copy keeps this loop stable if an IsDirty handler edits the
                        // collection during the reset.
                        ClearListItemsDirty(list.ToList());
                    }
                }
                else
                {
                    ResetIsDirty(child);
                }
            }
        }


        /// <summary>
        ///     Check to see if this property or any sub-property is flagged as dirty.
        /// </summary>
        /// <returns>True if any property is dirty.</returns>
        public bool CheckIfDirty()
        {
            return CheckIfDirty(this);
        }


        /// <summary>
        /// The parameter accepts any IEnumerable, but the method recurses only into items that are
        /// models or IEnumerable&lt;object&gt;. Other entries are ignored.
        /// </summary>
        private bool CheckListItemsDirty(IEnumerable list)
        {
            foreach (var item in list)
            {
                var itemNotify = item as NotifyDependencyPropertyChanged;
                if (itemNotify != null)
                {
                    if (CheckIfDirty(itemNotify))
                    {
                        return true;
                    }

                    continue;
                }

                var stringEnum = item as IEnumerable<object>;
                if (stringEnum != null)
                {
                    if (CheckListItemsDirty(stringEnum))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        ///     Checks this property and any sub-property to see if they are flagged as dirty.
        /// </summary>
        /// <param name="property">Property that implements NotifyDependencyPropertyChanged to be checked.</param>
        /// <returns>True if the property or any sub-property is flagged as dirty.</returns>
        protected bool CheckIfDirty(NotifyDependencyPropertyChanged property)
        {
            // The check stops at the first dirty flag, so later members and deeper levels are not
            // visited.
            if (property.IsDirty)
            {
                return true;
            }

            foreach (var info in property.GetType().GetProperties())
            {
                if (info.GetIndexParameters().Any())
                {
                    continue;
                }

                // This getter runs a second time when the value is not a model, so getters with
                // side effects run twice.
                var child = info.GetValue(property, null) as NotifyDependencyPropertyChanged;
                if (child == null)
                {
                    // see if it's a list
                    var stringEnum = info.GetValue(property, null) as IEnumerable<object>;
                    if (stringEnum != null)
                    {
                        if (CheckListItemsDirty(stringEnum))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (CheckIfDirty(child))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    } // class NotifyDependencyPropertyChanged
} // namespace

/*
 * Selects all text in a TextBox and focuses it whenever a named property on a target object
 * reports a change while its value is true. Target and PropertyName share one change callback,
 * which detaches from the old target and calls Update. Update resolves the property by reflection
 * and subscribes to the target's PropertyChanged when the target implements
 * INotifyPropertyChanged. The handler then reads the property's current value on each matching
 * notification.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using JetBrains.Annotations;

namespace Ixtador.Wpf
{
    public class SelectAllBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof (Object), typeof (SelectAllBehavior),
                new PropertyMetadata(null, PropertyChangedCallback));

        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof (String), typeof (SelectAllBehavior),
                new PropertyMetadata(null, PropertyChangedCallback));

        /// <summary>
        /// Update resolves this from Target's runtime type, and the handler compares its Name with
        /// each notification.
        /// </summary>
        private PropertyInfo propertyInfo;

        public Object Target
        {
            get { return GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        public String PropertyName
        {
            get { return (String) GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        private void Update()
        {
            // Detaching first keeps at most one subscription on the current target when Update
            // runs repeatedly. Removing a handler that was never added has no effect.
            if (Target is INotifyPropertyChanged)
            {
                (Target as INotifyPropertyChanged).PropertyChanged -= InpcOnPropertyChanged;
            }
            if (PropertyName == null || Target == null)
            {
                return;
            }
            // GetProperty only finds public properties, so an unknown name gives null and no
            // subscription.
            propertyInfo = Target.GetType()
                .GetProperty(PropertyName);

            if (propertyInfo == null || !(Target is INotifyPropertyChanged))
            {
                return;
            }
            (Target as INotifyPropertyChanged).PropertyChanged += InpcOnPropertyChanged;
        }

        private void InpcOnPropertyChanged([CanBeNull] Object sender, [NotNull] PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The unboxing cast requires the property to hold a bool. A null or non-bool value
            // throws.
            if (propertyInfo != null && propertyChangedEventArgs.PropertyName == propertyInfo.Name &&
                (bool) propertyInfo.GetValue(Target, null))
            {
                AssociatedObject.SelectAll();
                AssociatedObject.Focus();
            }
        }

        private static void PropertyChangedCallback([NotNull] DependencyObject dependencyObject,
            [NotNull] DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // This callback is registered only on SelectAllBehavior's own properties, so the cast
            // finds a behavior.
            var behavior = dependencyObject as SelectAllBehavior;
            // By now Target already returns the new object, so the old one can only be detached
            // through the event arguments. Update only detaches the new one.
            if (dependencyPropertyChangedEventArgs.Property == TargetProperty &&
                dependencyPropertyChangedEventArgs.OldValue is INotifyPropertyChanged)
            {
                (dependencyPropertyChangedEventArgs.OldValue as INotifyPropertyChanged).PropertyChanged -=
                    behavior.InpcOnPropertyChanged;
            }
            behavior.Update();
        }
    }
}

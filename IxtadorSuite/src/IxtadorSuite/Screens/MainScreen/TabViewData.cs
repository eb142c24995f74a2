/*
 * Holds the state of one main-screen tab: its fixed index, the Test it shows, and selected and
 * enabled flags, each kept in a property that raises OnPropertyChangedEvent. A tab starts
 * unselected and disabled even when a test is passed to the constructor. Set assigns a test and
 * enables the tab only when that test is non-null, while SetIsEnabled sets the flag directly.
 */
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    public class TabViewData : NotifyPropertyChanged
    {
        private readonly Property<bool> isSelectedProperty;
        private readonly Property<bool> isEnabledProperty;
        private readonly Property<Test> testProperty;

        public TabViewData(int index, Test test = null)
        {
            var factory = new PropertyFactory<TabViewData>(OnPropertyChangedEvent);
            factory.CreateProperty(TestPropertyName, out testProperty, test);
            factory.CreateProperty(IsSelectedPropertyName, out isSelectedProperty, false);
            factory.CreateProperty(IsEnabledPropertyName, out isEnabledProperty, false);

            TabIndex = index;
        }

        public static readonly string IsSelectedPropertyName = TypeUtil.GetPropertyName<TabViewData>(x => x.IsSelected);
        public bool IsSelected
        {
            get => isSelectedProperty.Value;
            set => isSelectedProperty.Value = value;
        }

        public static readonly string IsEnabledPropertyName = TypeUtil.GetPropertyName<TabViewData>(x => x.IsEnabled);
        /// <summary>
        /// Read-only from outside; it changes only through Set and SetIsEnabled.
        /// </summary>
        public bool IsEnabled => isEnabledProperty.Value;

        public static readonly string TestPropertyName = TypeUtil.GetPropertyName<TabViewData>(x => x.Test);
        public Test Test => testProperty.Value;

        /// <summary>
        /// Passing null clears the test and disables the tab.
        /// </summary>
        public virtual void Set(Test test)
        {
            testProperty.Value = test;
            isEnabledProperty.Value = test != null;
        }

        public void SetIsEnabled(bool isEnabled = true)
        {
            isEnabledProperty.Value = isEnabled;
        }

        public int TabIndex { get; private set; }
    }
}

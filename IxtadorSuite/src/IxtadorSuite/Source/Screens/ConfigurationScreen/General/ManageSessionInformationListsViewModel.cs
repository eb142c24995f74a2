/*
 * Backs a screen with four tabs, one per child list view model, plus a close command. The static
 * constructor resolves the property-name strings from property lambdas and creates the routed
 * command once for the type. Each instance binds that command and creates its observable
 * properties through a factory that reports changes through OnPropertyChangedEvent. Any property
 * change in a child view model recomputes the four tab flags from the children's ManageMode, so
 * while a child is in Edit or New the other tabs are disabled. Dispose tears down the base, the
 * factory and the children.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General
{
    public class ManageSessionInformationListsViewModel : ViewModel
    {
        private static readonly Type ClassType;
        /// <summary>
        /// Created once in the static constructor; each constructor call passes it to
        /// RegisterClassCommandBinding with this instance's handler.
        /// </summary>
        public static RoutedUICommand CloseCommand;

        /// <summary>
        /// These name strings are taken from property lambdas in the static constructor and passed
        /// to the factory as the property keys.
        /// </summary>
        public static readonly string CompletionStatusPropertyName;
        private readonly Property<bool?> completionStatusProperty;

        public static readonly string IsExaminerTabEnabledPropertyName;
        private readonly Property<bool> isExaminerTabEnabledProperty;
        public static readonly string IsLocationTabEnabledPropertyName;
        private readonly Property<bool> isLocationTabEnabledProperty;
        public static readonly string IsReliabilityTabEnabledPropertyName;
        private readonly Property<bool> isReliabilityTabEnabledProperty;
        public static readonly string IsPhysicianTabEnabledPropertyName;
        private readonly Property<bool> isPhysicianTabEnabledProperty;
        
        private PropertyFactory<ManageSessionInformationListsViewModel> propertyFactory;

        static ManageSessionInformationListsViewModel()
        {
            ClassType = typeof(ManageSessionInformationListsViewModel);
            CompletionStatusPropertyName = TypeUtil.GetPropertyName((ManageSessionInformationListsViewModel x) => x.CompletionStatus);
            IsExaminerTabEnabledPropertyName = TypeUtil.GetPropertyName((ManageSessionInformationListsViewModel x) => x.IsExaminerTabEnabled);
            IsLocationTabEnabledPropertyName = TypeUtil.GetPropertyName((ManageSessionInformationListsViewModel x) => x.IsLocationTabEnabled);
            IsReliabilityTabEnabledPropertyName = TypeUtil.GetPropertyName((ManageSessionInformationListsViewModel x) => x.IsReliabilityTabEnabled);
            IsPhysicianTabEnabledPropertyName = TypeUtil.GetPropertyName((ManageSessionInformationListsViewModel x) => x.IsPhysicianTabEnabled);

            CloseCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Close");
        }

        public ManageSessionInformationListsViewModel()
        {
            // Ties CloseCommand to CloseCommandExecuted, which sets CompletionStatus to true.
            RegisterClassCommandBinding(ClassType, CloseCommand, CloseCommandExecuted);

            propertyFactory = new PropertyFactory<ManageSessionInformationListsViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);
            // The tab flags start at true, so all four tabs are enabled until a child raises
            // PropertyChanged; CompletionStatus gets no explicit initial value.
            propertyFactory.CreateProperty(IsExaminerTabEnabledPropertyName, out isExaminerTabEnabledProperty, true);
            propertyFactory.CreateProperty(IsLocationTabEnabledPropertyName, out isLocationTabEnabledProperty, true);
            propertyFactory.CreateProperty(IsReliabilityTabEnabledPropertyName, out isReliabilityTabEnabledProperty, true);
            propertyFactory.CreateProperty(IsPhysicianTabEnabledPropertyName, out isPhysicianTabEnabledProperty, true);

            // The handler is attached to each child, so a change of any child property, not only
            // ManageMode, reruns the tab-flag computation.
            ManageExaminersViewModel = new ManageExaminersViewModel();
            ManageExaminersViewModel.PropertyChanged += ChildViewModelOnPropertyChanged;

            ManageLocationsViewModel = new ManageLocationsViewModel();
            ManageLocationsViewModel.PropertyChanged += ChildViewModelOnPropertyChanged;

            ManageReliabilitiesViewModel = new ManageReliabilitiesViewModel();
            ManageReliabilitiesViewModel.PropertyChanged += ChildViewModelOnPropertyChanged;

            ManagePhysiciansViewModel = new ManagePhysiciansViewModel();
            ManagePhysiciansViewModel.PropertyChanged += ChildViewModelOnPropertyChanged;
        }

        public ManageExaminersViewModel ManageExaminersViewModel { get; private set; }
        public ManageLocationsViewModel ManageLocationsViewModel { get; private set; }
        public ManageReliabilitiesViewModel ManageReliabilitiesViewModel { get; private set; }
        public ManagePhysiciansViewModel ManagePhysiciansViewModel { get; private set; }
        
        public bool? CompletionStatus
        {
            get { return completionStatusProperty.Value; }
        }

        public bool IsExaminerTabEnabled
        {
            get { return isExaminerTabEnabledProperty.Value; }
        }

        public bool IsLocationTabEnabled
        {
            get { return isLocationTabEnabledProperty.Value; }
        }

        public bool IsReliabilityTabEnabled
        {
            get { return isReliabilityTabEnabledProperty.Value; }
        }

        public bool IsPhysicianTabEnabled
        {
            get { return isPhysicianTabEnabledProperty.Value; }
        }

        private void CloseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Close only ever sets true, and nothing in this class sets CompletionStatus to any
            // other value.
            completionStatusProperty.Value = true;
        }

        /// <summary>
        /// Every property change from any child recomputes all four flags from the children's modes.
        /// </summary>
        private void ChildViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A flag is true while its child is in Edit or New. The editing tab ends up enabled
            // and the others disabled.
            isExaminerTabEnabledProperty.Value = ObjectUtil.EqualsOneOf(ManageExaminersViewModel.ManageMode, ManageMode.Edit, ManageMode.New);

            // For example, with only locations in Edit, the four assignments give false, true,
            // false, false and the reset below is skipped. If two children are in New at once,
            // both their tabs stay enabled.
            isLocationTabEnabledProperty.Value = ObjectUtil.EqualsOneOf(ManageLocationsViewModel.ManageMode, ManageMode.Edit, ManageMode.New);

            isReliabilityTabEnabledProperty.Value = ObjectUtil.EqualsOneOf(ManageReliabilitiesViewModel.ManageMode, ManageMode.Edit, ManageMode.New);

            isPhysicianTabEnabledProperty.Value = ObjectUtil.EqualsOneOf(ManagePhysiciansViewModel.ManageMode, ManageMode.Edit, ManageMode.New);

            // If no child is in Edit or New, all four tabs are enabled again.
            if (!ObjectUtil.EqualsOneOf(ManageExaminersViewModel.ManageMode, ManageMode.Edit, ManageMode.New) &&
                !ObjectUtil.EqualsOneOf(ManageLocationsViewModel.ManageMode, ManageMode.Edit, ManageMode.New) &&
                !ObjectUtil.EqualsOneOf(ManageReliabilitiesViewModel.ManageMode, ManageMode.Edit, ManageMode.New) &&
                !ObjectUtil.EqualsOneOf(ManagePhysiciansViewModel.ManageMode, ManageMode.Edit, ManageMode.New))
            {
                // Without this reset, a state in which no child is editing would leave all four
                // flags false after the assignments above.
                isExaminerTabEnabledProperty.Value = true;
                isLocationTabEnabledProperty.Value = true;
                isReliabilityTabEnabledProperty.Value = true;
                isPhysicianTabEnabledProperty.Value = true;
            }
        }
        /// <summary>
        /// The factory that owns the properties is disposed before the children. Each child is then
        /// disposed and detached, so it no longer references this view model's handler.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();

            ManageExaminersViewModel.Dispose();
            ManageExaminersViewModel.PropertyChanged -= ChildViewModelOnPropertyChanged;

            ManageLocationsViewModel.Dispose();
            ManageLocationsViewModel.PropertyChanged -= ChildViewModelOnPropertyChanged;

            ManageReliabilitiesViewModel.Dispose();
            ManageReliabilitiesViewModel.PropertyChanged -= ChildViewModelOnPropertyChanged;

            ManagePhysiciansViewModel.Dispose();
            ManagePhysiciansViewModel.PropertyChanged -= ChildViewModelOnPropertyChanged;
        }
    }
}

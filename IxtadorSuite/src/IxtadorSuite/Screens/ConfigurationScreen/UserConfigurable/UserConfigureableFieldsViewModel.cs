/*
 * Edits the configurable field labels and user-defined field labels held in the general
 * configuration. The constructor copies every label from Configuration.Instance into lists owned
 * by this view model, and the screen works on those copies. SaveChanges installs the lists in a
 * new GeneralConfiguration built from the old one, rebuilds its examiner, location, reliability
 * and physician collections, passes the lists to the static field-list helpers, and disposes the
 * old configuration. ResetDefaultsCommand swaps both lists for defaults without saving them.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;
using Examiner = ValbeLia.IxtadorCore.Domain.ModelEntities.Examiner;
using FieldLabel = ValbeLia.IxtadorCore.Domain.Model.FieldLabel;
using UserDefinedFieldLabel = ValbeLia.IxtadorCore.Domain.Model.UserDefinedFieldLabel;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.UserConfigurable
{
    public class UserConfigureableFieldsViewModel : ViewModel
    {
        #region Property Definitions
        /// <summary>
        /// Type handle used both to create the routed command and to register its class binding.
        /// </summary>
        private static readonly System.Type ClassType;

        public static readonly string ConfigurableFieldsPropertyName;
        private readonly Property<List<FieldLabel>> configurableFieldsProperty;

        public static readonly string UserDefinedFieldsPropertyName;
        private readonly Property<List<UserDefinedFieldLabel>> userDefinedFieldsProperty;

        public static readonly RoutedUICommand ResetDefaultsCommand;

        private PropertyFactory<UserConfigureableFieldsViewModel> propertyFactory;

        #endregion

        #region Constructors

        static UserConfigureableFieldsViewModel()
        {
            ClassType = typeof (UserConfigureableFieldsViewModel);

            ConfigurableFieldsPropertyName =
                TypeUtil.GetPropertyName<UserConfigureableFieldsViewModel>(x => x.ConfigurableFields);

            UserDefinedFieldsPropertyName =
                TypeUtil.GetPropertyName<UserConfigureableFieldsViewModel>(x => x.UserDefinedFields);

            // Created once for the type; each instance then registers ResetDefaultsCommandExecuted
            // against it in its constructor.
            ResetDefaultsCommand = GuiUtil.CreateRoutedUICommand(ClassType, "ResetDefaultsCommand");
        }

        public UserConfigureableFieldsViewModel()
        {
            Name = Resources.FieldConfigurationPhrase;

            RegisterClassCommandBinding(ClassType, ResetDefaultsCommand, ResetDefaultsCommandExecuted);

            propertyFactory = new PropertyFactory<UserConfigureableFieldsViewModel>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(ConfigurableFieldsPropertyName, out configurableFieldsProperty);
            propertyFactory.CreateProperty(UserDefinedFieldsPropertyName, out userDefinedFieldsProperty);

            // Each label is rebuilt through the FieldLabel copy constructor into a new list, so
            // edits on this screen act on these objects and not on the entries held by the live
            // configuration.
            configurableFieldsProperty.Value = new List<FieldLabel>();
            foreach (FieldLabel fieldLabel in Configuration.Instance.GeneralConfiguration.FieldLabels)
            {
                configurableFieldsProperty.Value.Add(new FieldLabel(fieldLabel));
            }

            userDefinedFieldsProperty.Value = new List<UserDefinedFieldLabel>();
            foreach (UserDefinedFieldLabel userDefinedField in Configuration.Instance.GeneralConfiguration.UserDefinedFields)
            {
                userDefinedFieldsProperty.Value.Add(new UserDefinedFieldLabel(userDefinedField));
            }
        }

        #endregion

        #region Property Implementations

        public IEnumerable<FieldLabel> ConfigurableFields
        {
            get { return configurableFieldsProperty.Value; }
        }

        public IEnumerable<UserDefinedFieldLabel> UserDefinedFields
        {
            get { return userDefinedFieldsProperty.Value; }
        }

        #endregion

        #region Methods

        public void SaveChanges()
        {
            var config = Configuration.Instance;

            var generalConfiguration = config.GeneralConfiguration;

            // The same list instances go both into the new configuration and into the field-list
            // helpers below.
            var internalConfigurableFields = new List<FieldLabel>(ConfigurableFields);
            var internalUserDefinedFields = new List<UserDefinedFieldLabel>(UserDefinedFields);

            // Replaces the two label lists; the rest comes from the copy constructor reading the
            // old object, which is why that object is disposed only at the end.
            config.GeneralConfiguration = new GeneralConfiguration(config.GeneralConfiguration)
            {
                FieldLabels = internalConfigurableFields,
                UserDefinedFields = internalUserDefinedFields
            };

            // Each examiner is copied into a fresh sorted collection so the new configuration
            // holds its own Examiner objects, not those of the configuration disposed below. The
            // location, reliability and physician blocks follow the same pattern.
            var examiners = new SortedObservableCollection<Examiner>();
            foreach (var examiner in generalConfiguration.Examiners)
            {
                var exam = new Examiner(examiner);
                examiners.Add(exam);
            }
            config.GeneralConfiguration.Examiners = examiners;

            var locations = new SortedObservableCollection<Location>();
            foreach (var location in generalConfiguration.Locations)
            {
                var locale = new Location(location);
                locations.Add(locale);
            }
            config.GeneralConfiguration.Locations = locations;

            var reliabilities = new SortedObservableCollection<Reliability>();
            foreach (var reliability in generalConfiguration.Reliabilities)
            {
                var reliable = new Reliability(reliability);
                reliabilities.Add(reliable);
            }
            config.GeneralConfiguration.Reliabilities = reliabilities;

            var physicians = new SortedObservableCollection<Physician>();
            foreach (var physician in generalConfiguration.Physicians)
            {
                var phis = new Physician(physician);
                physicians.Add(phis);
            }
            config.GeneralConfiguration.Physicians = physicians;

            // Hands the saved lists to the static label helpers, the same ones
            // ResetDefaultsCommandExecuted asks for defaults.
            ConfigurableFieldLabels.ConfigureFieldList(internalConfigurableFields);
            ConfigurableUserDefinedFields.ConfigureFieldList(internalUserDefinedFields);

            // Disposed last, once every collection has been copied out of it.
            if (generalConfiguration != null) generalConfiguration.Dispose();
        }

        private void ResetDefaultsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            List<FieldLabel> defaultFieldLabels;
            // Defaults come back through out parameters and replace the current lists wholesale;
            // nothing reaches the configuration until SaveChanges runs.
            ConfigurableFieldLabels.SetDefaults(out defaultFieldLabels);
            configurableFieldsProperty.Value = defaultFieldLabels;

            List<UserDefinedFieldLabel> defaultUserDefinedFields;
            ConfigurableUserDefinedFields.SetDefaults(out defaultUserDefinedFields);
            userDefinedFieldsProperty.Value = defaultUserDefinedFields;
        }

        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();
            // Empties the lists still referenced by this view model after the factory is released.
            configurableFieldsProperty.Value.Clear();
            userDefinedFieldsProperty.Value.Clear();
        }

        #endregion
    }
}

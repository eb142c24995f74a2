/*
 * Holds the settings for a test-information report component: a flag marking it as coming from
 * otoscopy and a TestInformationOptions value. Each is kept as a property created by a
 * PropertyFactory, which also carries serialization, change tracking and disposal. Every
 * constructor builds a value chooser, from either an in-memory Initializer or a deserialization
 * source, and hands it to CtorHelper. CtorHelper creates both properties, fills in default options
 * when none were supplied, sets the header and builds the single configuration item offered for
 * editing.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using System;
using System.Linq.Expressions;

using ValbeLia.IxtadorCoreReporting.Properties;

namespace ValbeLia.IxtadorCoreReporting.Domain.Model
{
    public class TestInformationConfiguration : Configuration, ITestInformationConfiguration, IComponentConfiguration
    {
        /// <summary>
        /// Must run once per instance before any accessor is used, because the accessors,
        /// Serialize, IsChanged and Dispose all read the fields it creates. The isFromOtoscopy
        /// argument only sets the flag's initial value when no chooser is passed and picks the
        /// fallback options.
        /// </summary>
        private void CtorHelper(IValueChooser<ITestInformationConfiguration> initialValueChooser, bool isFromOtoscopy = false)
        {
            propertyFactory = new PropertyFactory<TestInformationConfiguration>();

            if (initialValueChooser != null)
            {
                propertyFactory.CreateProperty(IsFromOtoscopyPropertyName, out isFromOtoscopyProperty, initialValueChooser.Choose(x => x.IsFromOtoscopy));
                // The flag property is created first so its value can decide how the options are
                // built. When it is set, the chosen options are read at once and wrapped with
                // TestInformationOptions(tio, true), instead of passing the chooser delegate on.
                if (isFromOtoscopyProperty.Value)
                {
                    var tio = initialValueChooser.ChooseSerializable(x => x.TestInformationOptions).Invoke(TestInformationOptionsPropertyName);
                    propertyFactory.CreateProperty(TestInformationOptionsPropertyName, out testInformationOptionsProperty, new TestInformationOptions(tio, true));
                }
                else
                {
                    propertyFactory.CreateProperty(TestInformationOptionsPropertyName, out testInformationOptionsProperty, initialValueChooser.ChooseSerializable(x => x.TestInformationOptions));
                }
            }
            else
            {
                propertyFactory.CreateProperty(IsFromOtoscopyPropertyName, out isFromOtoscopyProperty, isFromOtoscopy);
                propertyFactory.CreateProperty(TestInformationOptionsPropertyName, out testInformationOptionsProperty);
            }

            // Fallback when the chooser produced no options. It uses the isFromOtoscopy argument
            // rather than the property just created, so a caller that omits the argument gets new
            // TestInformationOptions() here.
            if (testInformationOptionsProperty.Value == null)
            {
                testInformationOptionsProperty.Value = isFromOtoscopy
                    ? new TestInformationOptions(false, false, true)
                    : new TestInformationOptions();
            }

            Header = Resources.TestInformatioPropertiesPhrase;

            // Holds one item, which receives the options value present at this point.
            configurationItems = new System.Collections.Generic.List<IxtadorCore.Interfaces.IConfigurationItem>()
            {
                new OrderedOptionsConfigurationItem<TestInformationConfiguration, TestInformationOptions
                    >(this, TestInformationOptions, Resources.TestInformationOptionsPhrase, Resources.TestInformationOptionsToolTip)
            };
        }

        public TestInformationConfiguration()
        {
            var initializer = new Initializer()
            {
                TestInformationOptions = new TestInformationOptions(),
                IsFromOtoscopy = false
            };
            this.CtorHelper(new DelegateValueChooser<ITestInformationConfiguration>(initializer), false);
        }

        public TestInformationConfiguration(bool defaultReliability = true, bool defaultInstrumentLastCalibration = true)
        {
            var initializer = new Initializer()
            {
                TestInformationOptions = new TestInformationOptions(defaultReliability, defaultInstrumentLastCalibration),
                IsFromOtoscopy = false
            };
            this.CtorHelper(new DelegateValueChooser<ITestInformationConfiguration>(initializer), false);
        }

        /// <summary>
        /// With isFromOtoscopy true, the options are built with the three-argument
        /// TestInformationOptions constructor, and CtorHelper's fallback becomes
        /// TestInformationOptions(false, false, true).
        /// </summary>
        public TestInformationConfiguration(bool defaultReliability = true, bool defaultInstrumentLastCalibration = true
            , bool isFromOtoscopy = false)
        {
            var initializer = new Initializer()
            {
                TestInformationOptions = new TestInformationOptions(defaultReliability, defaultInstrumentLastCalibration, isFromOtoscopy),
                IsFromOtoscopy = isFromOtoscopy
            };
            this.CtorHelper(new DelegateValueChooser<ITestInformationConfiguration>(initializer), isFromOtoscopy);
        }

        /// <summary>
        /// The options object is built new from the other instance's options with false as the
        /// second argument. If the other instance is from otoscopy, CtorHelper wraps that result a
        /// second time with true.
        /// </summary>
        public TestInformationConfiguration(ITestInformationConfiguration other)
        {
            var initializer = new Initializer()
            {
                TestInformationOptions = new TestInformationOptions(other.TestInformationOptions, false),
                IsFromOtoscopy = other.IsFromOtoscopy
            };
            this.CtorHelper(new DelegateValueChooser<ITestInformationConfiguration>(initializer));
        }

        /// <summary>
        /// Reads IsFromOtoscopy from the source before CtorHelper runs, only to choose the flag
        /// passed to it. CtorHelper reads the value again when it creates the property.
        /// </summary>
        public TestInformationConfiguration(IObjectSource objectSource)
        {
            var chooser = new DeserializerValueChooser<ITestInformationConfiguration>(objectSource);
            var choose = chooser.Choose(x => x.IsFromOtoscopy);
            if (choose.Invoke(IsFromOtoscopyPropertyName))
            {
                this.CtorHelper(chooser, true);
            }
            else
            {
                this.CtorHelper(chooser);
            }
        }

        /// <summary>
        /// Plain holder of initial values that DelegateValueChooser reads from, used only inside
        /// this class.
        /// </summary>
        private class Initializer : ITestInformationConfiguration
        {
            public TestInformationOptions TestInformationOptions { get; set; }

            public bool IsFromOtoscopy { get; set; }
        }

        public System.Collections.Generic.List<IConfigurationItem> ConfigurationItems
        {
            get { return configurationItems; }
        }

        public string Header { get; set; }

        public bool IsFromOtoscopy
        {
            get { return isFromOtoscopyProperty.Value; }
            set { isFromOtoscopyProperty.Value = value; }
        }

        public TestInformationOptions TestInformationOptions
        {
            get { return testInformationOptionsProperty.Value; }
            set { testInformationOptionsProperty.Value = value; }
        }

        private PropertyFactory<TestInformationConfiguration> propertyFactory;
        private Property<TestInformationOptions> testInformationOptionsProperty;
        private Property<bool> isFromOtoscopyProperty;

        #region Property Names

        /// <summary>
        /// Computed once when the type initializes. CtorHelper names the properties with them, and
        /// the deserialization constructor looks up the flag by IsFromOtoscopyPropertyName.
        /// </summary>
        private static readonly string TestInformationOptionsPropertyName = GetPropertyName(x => x.TestInformationOptions);
        private static readonly string IsFromOtoscopyPropertyName = GetPropertyName(x => x.IsFromOtoscopy);

        private static string GetPropertyName(Expression<Func<TestInformationConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
        #endregion


        #region Serialization Constants
        private const string VersionValue = "1.0";
        public const string Moniker = "TestInformationConfiguration";
        #endregion

        /// <summary>
        /// The property factory writes the property values first, then the serializer is named with
        /// Moniker.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
        }

        /// <summary>
        /// Reports only changes tracked by the property factory, so Header and the configuration
        /// item list are not part of it.
        /// </summary>
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Disposes the property factory first, then each configuration item, and then empties the
        /// list. The null checks skip the list if it was never built.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
            configurationItems?.ForEach(item => { item.Dispose(); });
            configurationItems?.Clear();
        }

        private System.Collections.Generic.List<IConfigurationItem> configurationItems;
    }
}

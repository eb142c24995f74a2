/*
 * Report component for a date/time element whose only state is a DateTimeConfiguration. Every
 * public constructor funnels into the private one, which takes the configuration from a value
 * chooser: either an Initializer holding a new or copied configuration, or a deserializer over an
 * object source. That configuration is handed to every view model the component creates and is
 * written by Serialize under the same property name the constructor reads. It also drives
 * IsChanged and ResetIsChanged. Created view models are kept in lists so that Dispose can dispose
 * them.
 */
using System.Collections.Generic;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using  ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.ElreBex.Views;

namespace ValbeLia.ElreBex.Model.Components
{
    public class DateTimeComponent : Component, IDateTimeComponent
    {
        /// <summary>
        /// Written as the serializer's name in Serialize.
        /// </summary>
        public const string Moniker = "DateTimeComponent";

        /// <summary>
        /// Key used both when the constructor reads the configuration and when Serialize writes it.
        /// </summary>
        private static readonly string ConfigurationPropertyName =
           TypeUtil.GetPropertyName<DateTimeComponent>(x => x.Configuration);

        private readonly DateTimeConfiguration configuration;
        /// <summary>
        /// Each view model this component creates is recorded here so that Dispose can release it.
        /// </summary>
        private List<DateTimeComponentViewModel> componentViewModelList;
        private List<ComponentConfigurationViewModel> componentConfigurationViewModelList;
        public const string VersionValue = "1.0";
        /// <summary>
        /// Minimal IDateTimeComponent that hands a chosen configuration to DelegateValueChooser.
        /// </summary>
        private class Initializer : IDateTimeComponent { public DateTimeConfiguration Configuration { get; set; } }

        #region Constructors

        public DateTimeComponent()
            : this(new DelegateValueChooser<IDateTimeComponent>(new Initializer { Configuration = new DateTimeConfiguration() }))
        {
        }

        /// <summary>
        /// other must implement IDateTimeComponent; otherwise null reaches the next constructor,
        /// which reads other.Configuration.
        /// </summary>
        public DateTimeComponent(IReportComponent other)
            : this(other as IDateTimeComponent)
        {
        }

        /// <summary>
        /// Builds a new configuration object from the other component's configuration rather than
        /// reusing that instance.
        /// </summary>
        public DateTimeComponent(IDateTimeComponent other)
            : this(new DelegateValueChooser<IDateTimeComponent>(new Initializer { Configuration = new DateTimeConfiguration(other.Configuration) }))
        {
        }

        public DateTimeComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IDateTimeComponent>(objectSource))
        {
        }

        /// <summary>
        /// The base receives the single DateTimeComponentType instance.
        /// </summary>
        private DateTimeComponent(IValueChooser<IDateTimeComponent> initialValueChooser)
            : base(ComponentType<DateTimeComponentType>.Instance)
        {
            // ChooseSerializable returns a function, which is then called with
            // ConfigurationPropertyName to produce the configuration.
            this.configuration = initialValueChooser
                                 .ChooseSerializable(
                                     x => x.Configuration,
                                     TypeUtil.GetType(() => this.Configuration))
                                 (ConfigurationPropertyName);

            this.componentViewModelList = new List<DateTimeComponentViewModel>();
            this.componentConfigurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        #endregion Constructors

        #region Properties

        public DateTimeConfiguration Configuration { get { return this.configuration; } }

        #endregion Properties

        #region Methods

        public override IReportComponentViewModel CreateReportComponentViewModel(
            bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var result =
                new DateTimeComponentViewModel(this.componentConfiguration, this.Configuration, dataProvider);

            this.componentViewModelList.Add(result);

            return result;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var result =
                new ComponentConfigurationViewModel(this.configuration);

            this.componentConfigurationViewModelList.Add(result);

            return result;
        }

        /// <summary>
        /// Writes the name, then the version, then the base data, then the configuration.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);

            serializer.WriteValue(ConfigurationPropertyName, this.configuration);
        }

        /// <summary>
        /// Only the configuration's change flag counts toward the component's changed state.
        /// </summary>
        public override bool IsChanged()
        {
            return this.configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            this.configuration.ResetIsChanged();
        }

        /// <summary>
        /// Disposes each tracked view model, skipping null entries, and empties both lists, so a
        /// second call disposes nothing.
        /// </summary>
        public override void Dispose()
        {
            foreach (var viewModel in this.componentViewModelList)
            {
                viewModel?.Dispose();
            }

            this.componentViewModelList.Clear();

            foreach (var viewModel in this.componentConfigurationViewModelList)
            {
                viewModel?.Dispose();
            }

            this.componentConfigurationViewModelList.Clear();
        }

        #endregion Methods
    }
}

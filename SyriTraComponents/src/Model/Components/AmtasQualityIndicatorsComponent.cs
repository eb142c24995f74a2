/*
 * A report component that holds one AmtasQualityIndicatorsConfiguration and passes it to the view
 * models it creates. All public constructors lead, through an IValueChooser, to the private
 * constructor. That constructor picks the configuration and ties the component to the
 * AmtasQualityIndicatorsComponentType singleton. The component keeps no reference to the view
 * models it returns, so its empty Dispose releases none of them. Callers own what the factory
 * methods give them.
 */
using System.Windows;
using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// QI
    /// </summary>
    public class AmtasQualityIndicatorsComponent : Component
    {
        // properties
        public const string Moniker = "AmtasQualityIndicatorsComponent"; // Used just to identify it in comunication protocol
        /// <summary>
        /// Written into the serialized form right after the moniker.
        /// </summary>
        public const string VersionValue = "1.0";

        /// <summary>
        /// Assigned once in the private constructor and shared by reference with each view model
        /// built afterwards.
        /// </summary>
        private readonly AmtasQualityIndicatorsConfiguration configuration;
        /// <summary>
        /// Serialize writes with this key and the private constructor reads with it, so the two
        /// always match.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName((AmtasQualityIndicatorsComponent x) => x.Configuration);

        /// <summary>
        /// Constructor, with no data (empty)
        /// </summary>
        public AmtasQualityIndicatorsComponent()
            : this(new DelegateValueChooser<IAmtasQualityIndicatorsComponent>(new Initializer()//initialValue
            {
                Configuration = new AmtasQualityIndicatorsConfiguration()
            })
            )
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AmtasQualityIndicatorsComponent(IReportComponent other)
            : this(other as AmtasQualityIndicatorsComponent)
        {
        }

        /// <summary>
        /// Cloning constructor
        /// </summary>
        public AmtasQualityIndicatorsComponent(AmtasQualityIndicatorsComponent other)
            : this(new DelegateValueChooser<IAmtasQualityIndicatorsComponent>(new Initializer()//initialValue
            {
                Configuration = new AmtasQualityIndicatorsConfiguration(other.Configuration)
            })
            )
        {
        }

        /// <summary>
        /// Serialization constructor
        /// </summary>
        public AmtasQualityIndicatorsComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IAmtasQualityIndicatorsComponent>(objectSource))
        {
        }

        /// <summary>
        /// Constructor to best handle of basic and cloning or deserialization
        /// Fail soft, doesn't crash when deserializes wrong
        /// </summary>
        private AmtasQualityIndicatorsComponent(IValueChooser<IAmtasQualityIndicatorsComponent> initialValueChooser)
            : base(ComponentType<AmtasQualityIndicatorsComponentType>.Instance)
        {
            // The function returned by ChooseSerializable is invoked immediately with the property
            // name. The chooser passed in decides whether the Initializer or the object source
            // supplies the value.
            this.configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);
        }

        /// <summary>
        /// Hands out the stored instance, not a copy.
        /// </summary>
        public AmtasQualityIndicatorsConfiguration Configuration { get { return this.configuration; } }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            // The new view model is returned without being recorded. Disposing it is left to the
            // caller.
            return new AmtasQualityIndicatorsComponentViewModel(this.configuration, dataProvider);
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            // Like the view model above, this one is not tracked by the component.
            return new ComponentConfigurationViewModel(this.configuration);
        }
        #region ISerializable Members
        /// <summary>
        /// Writes the moniker, version, base component data, then the configuration under
        /// ConfigurationPropertyName, in that order.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = AmtasQualityIndicatorsComponent.Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, this.configuration);
        }
        #endregion

        #region IChanged members

        /// <summary>
        /// Reports only the configuration's changes.
        /// </summary>
        public override bool IsChanged()
        {
            return this.configuration.IsChanged();
        }

        /// <summary>
        /// Clears only the configuration's flag, the same state IsChanged reads.
        /// </summary>
        public override void ResetIsChanged()
        {
            this.configuration.ResetIsChanged();
        }
        #endregion

        /// <summary>
        /// Destructs the object, dispose its resources
        /// </summary>
        public override void Dispose()
        {
        }

        /// <summary>
        /// A bare IAmtasQualityIndicatorsComponent used to pass a prebuilt configuration to the
        /// DelegateValueChooser.
        /// </summary>
        private class Initializer : IAmtasQualityIndicatorsComponent
        {
            public AmtasQualityIndicatorsConfiguration Configuration { get; set; }
        }
    }
}

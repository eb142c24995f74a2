namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Properties;

    /// <summary>
    /// A class that implements <see cref="IPerforatedOptions"/>.
    /// </summary>
    public class PerforatedOptions : OptionsBase, IPerforatedOptions
    {
        /// <summary>
        /// Name of the EtfGraph property.
        /// </summary>
        public static readonly string EtfGraphPropertyName = GetPropertyName(p => p.EtfGraph);

        /// <summary>
        /// Name of the EtfTable property.
        /// </summary>
        public static readonly string EtfTablePropertyName = GetPropertyName(p => p.EtfTable);

        /// <summary>
        /// The version of this object model.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Moniker for the options type.
        /// </summary>
        public const string Moniker = "PerforatedOptions";

        /// <summary>
        /// Moniker for the Etf graph.
        /// </summary>
        public const string EtfGraphMoniker = "EtfGraph";

        /// <summary>
        /// Moniker for the Etf table.
        /// </summary>
        public const string EtfTableMoniker = "EtfTable";

        /// <summary>
        /// The <see cref="PropertyFactory{T}"/>.
        /// </summary>
        private readonly PropertyFactory<Option> propertyFactory;

        /// <summary>
        /// The <see cref="EtfGraphProperty"/>.
        /// </summary>
        private readonly Property<Option> etfGraphProperty;

        /// <summary>
        /// The <see cref="EtfTableProperty"/>.
        /// </summary>
        private readonly Property<Option> etfTableProperty;

        /// <summary>
        /// The backing store for <see cref="Options"/>.
        /// </summary>
        private readonly List<Option> options;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PerforatedOptions"/> class.
        /// </summary>
        public PerforatedOptions()
            : this(new DelegateValueChooser<IPerforatedOptions>(
                       new Initializer
                           {
                               EtfGraph = new Option(true, EtfGraphMoniker),
                               EtfTable = new Option(true, EtfTableMoniker)
                           }))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PerforatedOptions"/> class.
        /// </summary>
        /// <param name="other">
        /// The object to copy.
        /// </param>
        public PerforatedOptions(IPerforatedOptions other)
            : this(new DelegateValueChooser<IPerforatedOptions>(
                       new Initializer
                           {
                               EtfGraph = new Option(other.EtfGraph as IOption),
                               EtfTable = new Option(other.EtfTable as IOption),
                           }))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PerforatedOptions"/> class.
        /// </summary>
        /// <param name="objectSource">
        /// The object source.
        /// </param>
        public PerforatedOptions(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IPerforatedOptions>(objectSource))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PerforatedOptions" /> class.
        /// </summary>
        /// <param name="initialValueChooser">The value chooser to use to pick initial values.</param>
        private PerforatedOptions(IValueChooser<IPerforatedOptions> initialValueChooser)
        {
            // The factory has to exist before any property is created, since each CreateProperty
            // call registers with it and routes change notification to OnPropertyChangedEvent.
            this.propertyFactory = new PropertyFactory<Option>(this.OnPropertyChangedEvent);

            // Registered as "EtfGraph", the result of GetPropertyName(p => p.EtfGraph); renaming
            // the property changes that name. The chooser yields the default, a copy of another
            // instance or a loaded value, and a load may yield null.
            this.propertyFactory.CreateProperty(
                EtfGraphPropertyName,
                out this.etfGraphProperty,
                initialValueChooser.ChooseSerializable(p => p.EtfGraph, TypeUtil.GetType(() => this.EtfGraph)));

            // Same pattern for the table option, registered as "EtfTable".
            this.propertyFactory.CreateProperty(
                EtfTablePropertyName,
                out this.etfTableProperty,
                initialValueChooser.ChooseSerializable(p => p.EtfTable, TypeUtil.GetType(() => this.EtfTable)));

            // Must run after both properties exist, because it reads their values and may replace
            // them.
            this.CtorHelper();

            // Built after CtorHelper, so it holds the filled-in instances and never null, in the
            // order graph then table.
            this.options = new List<Option>
                           {
                               this.EtfGraph,
                               this.EtfTable
                           };
        }

        private void CtorHelper()
        {
            // Defaults go in first because SetOptionLabels writes to the Option instances and
            // would throw on a null.
            this.CheckMissingOptions();
            // Labels are set on every construction path, not only for the parameterless defaults.
            this.SetOptionLabels();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating if the etf graph option is on.
        /// </summary>
        public Option EtfGraph
        {
            get
            {
                // Reads and writes go through the factory-created property, which is what
                // Serialize writes and IsChanged checks.
                return ((IxtadorCore.Framework.Property.ValueHolder<Option>)this.etfGraphProperty).Value;
            }

            set
            {
                ((IxtadorCore.Framework.Property.ValueHolder<Option>)this.etfGraphProperty).Value = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the etf table option is on.
        /// </summary>
        public Option EtfTable
        {
            get
            {
                return ((IxtadorCore.Framework.Property.ValueHolder<Option>)this.etfTableProperty).Value;
            }

            set
            {
                ((IxtadorCore.Framework.Property.ValueHolder<Option>)this.etfTableProperty).Value = value;
            }
        }

        /// <summary>
        /// Gets the options to show in the UI. 
        /// </summary>
        public override IEnumerable<Option> Options
        {
            get
            {
                return this.options;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Serializes the object using the specified serializer.
        /// </summary>
        /// <param name="serializer">An <see cref="ISerializer"/> to serialize with.</param>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            // The version is written ahead of the property values, so it comes before them in the
            // saved data.
            SerializableUtil.WriteVersion(serializer, VersionValue);
            // The property values follow, under the names registered in the constructor.
            this.propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Returns true if the object has changed since it was created or since the 
        /// last call to serialize or <see cref="ResetIsChanged"/>.
        /// </summary>
        /// <returns>
        /// True if the object has changed.
        /// </returns>
        public bool IsChanged()
        {
            // Only the two properties registered with the factory are considered.
            return this.propertyFactory.IsChanged();
        }

        /// <summary>
        /// Initializes the IsChanged.
        /// </summary>        
        public void ResetIsChanged()
        {
            // After this, IsChanged returns false until a registered property changes again.
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public override void Dispose()
        {
            // Disposal order is the base class, then the factory, then the list; afterwards
            // Options yields no items.
            base.Dispose();
            this.propertyFactory.Dispose();
            this.options.Clear();
        }

        #endregion

        #region Private And Protected Methods

        /// <summary>
        /// Returns property name.
        /// </summary>
        /// <param name="propertyExpression">The property Expression.</param>
        /// <returns>The property name.</returns>
        private static string GetPropertyName(
            Expression<Func<PerforatedOptions, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Sets option labels.
        /// </summary>
        protected override void SetOptionLabels()
        {
            // Any label that arrived with a copied or loaded Option is replaced here with the
            // resource text.
            this.etfGraphProperty.Value.Label = Resources.EtfGraphPhrase;
            this.etfTableProperty.Value.Label = Resources.EtfTablePhrase;
        }

        /// <summary>
        /// Option tooltips are not supported by these options.
        /// </summary>
        protected override void SetOptionTooltips()
        {
        }

        /// <summary>
        /// Checks for missing options and fill them in with defaults.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            // A load that lacks an option yields null; the replacement matches the parameterless
            // constructor's default, which is on and carries its moniker.
            if (this.etfGraphProperty.Value == null)
            {
                this.etfGraphProperty.Value = new Option(true, EtfGraphMoniker);
            }

            // Same fallback for the table option.
            if (this.etfTableProperty.Value == null)
            {
                this.etfTableProperty.Value = new Option(true, EtfTableMoniker);
            }
        }

        #endregion

        /// <summary>
        /// Class used to initialize PerforatedOptions.
        /// </summary>
        private class Initializer : IPerforatedOptions
        {
            /// <summary>
            /// Gets or sets the EtfGraph.
            /// </summary>
            public Option EtfGraph { get; set; }

            /// <summary>
            /// Gets or sets the EtfTable.
            /// </summary>
            public Option EtfTable { get; set; }
        }
    }
}

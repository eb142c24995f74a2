/*
 * Holds the settings for a tympanometry graph as change-tracked properties built by a
 * PropertyFactory: ear layout, probe tone, graph options, baseline status, gradient status and a
 * wide-band flag. Every constructor passes a value chooser to CtorHelper. The default, bool and
 * copy constructors supply an in-memory Initializer, and the IObjectSource constructor reads
 * values through a deserializer. CtorHelper creates the properties, fills null values with
 * defaults, then builds the header and configuration items, picking the probe-tone list from
 * IsWideBand. Serialize, IsChanged, ResetIsChanged and Dispose hand off to the factory, and
 * Dispose also disposes and clears the items.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ProbeTone = ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    /// <summary>
    /// Serves two roles: ITympanometryGraphConfiguration exposes the values, and
    /// IComponentConfiguration supplies a header plus configuration items bound to this instance.
    /// </summary>
    public class TympanometryGraphConfiguration : NotifyPropertyChanged, IComponentConfiguration, ITympanometryGraphConfiguration
    {
        // ReSharper disable InconsistentNaming

		public static readonly string TympanometryGraphOptionsPropertyName = GetPropertyName (p => p.TympanometryGraphOptions);
		/// <summary>
		/// These names are resolved from lambdas once, at type initialization, and CtorHelper uses
		/// them as the keys of the factory properties, so a property rename is picked up here
		/// automatically.
		/// </summary>
		public static readonly string TympanometryGraphLayoutPropertyName = GetPropertyName (p => p.Layout);
		public static readonly string TympanometryGraphProbeTonePropertyName = GetPropertyName (p => p.ProbeTone);
		public static readonly string GradientTypePropertyName = GetPropertyName (p => p.GradientStatus);
		public static readonly string BaseLineStatusPropertyName = GetPropertyName (p => p.BaselineStatus);
		public static readonly string IsWideBandPropertyName = GetPropertyName (p => p.IsWideBand);
        /// <summary>
        /// Written as the serializer name at the start of Serialize.
        /// </summary>
        public const string Moniker = "TympanometryGraphConfiguration";
        /// <summary>
        /// Written through SerializableUtil.WriteVersion before the property values.
        /// </summary>
        private const string VersionValue = "1.1";

        // ReSharper restore InconsistentNaming

        private PropertyFactory<TympanometryGraphConfiguration> propertyFactory;
        /// <summary>
        /// Each backing Property is assigned only through the out parameter of CreateProperty in
        /// CtorHelper, so the public accessors would throw NullReferenceException if used before
        /// CtorHelper ran.
        /// </summary>
        private Property<TympanometryGraphOptions> tympanometryGraphOptionsProperty;
        private Property<Ear> layoutProperty;
        private Property<IxtadorTympanometry.Domain.Model.ProbeTone> probeToneProperty;
        private Property<OnOff> baselineStatusProperty;
        private Property<GradientStatus> gradientStatusProperty;
        private Property<bool> isWideBandProperty;

        /// <summary>
        /// Defaults are right ear, the enumeration's default probe tone, fresh graph options,
        /// baseline on, TympWithDaPa and not wide band.
        /// </summary>
        public TympanometryGraphConfiguration()
        {
            Initializer initializer = new Initializer
                                      {
                                          Layout = Ear.Right,
                                          ProbeTone = Enumeration<IxtadorTympanometry.Domain.Model.ProbeTone>.DefaultValue,
                                          TympanometryGraphOptions = new TympanometryGraphOptions (),
                                          BaselineStatus = OnOff.On,
                                          GradientStatus = GradientStatus.TympWithDaPa,
						  				  IsWideBand = false,
                                      };
            CtorHelper(new DelegateValueChooser<ITympanometryGraphConfiguration>(initializer));
        }

        /// <summary>
        /// Uses the same defaults as the parameterless constructor except IsWideBand, which then
        /// selects the wide-band probe-tone list and header in CtorHelper.
        /// </summary>
        public TympanometryGraphConfiguration(bool isWideBand)
		{
			Initializer initializer = new Initializer
			{
				Layout = Ear.Right,
				ProbeTone = Enumeration<IxtadorTympanometry.Domain.Model.ProbeTone>.DefaultValue,
				TympanometryGraphOptions = new TympanometryGraphOptions(),
				BaselineStatus = OnOff.On,
				GradientStatus = GradientStatus.TympWithDaPa,
				IsWideBand = isWideBand,
			};
			CtorHelper(new DelegateValueChooser<ITympanometryGraphConfiguration>(initializer));
		}

		/// <summary>
		/// Copies each value from other, but builds a new TympanometryGraphOptions from other's
		/// options instead of sharing the same reference, so replacing options on one does not
		/// replace them on the other. A null other throws NullReferenceException.
		/// </summary>
		public TympanometryGraphConfiguration(TympanometryGraphConfiguration other)
        {
            Initializer initializer = new Initializer
                                      {
                                          Layout = other.Layout,
                                          ProbeTone = other.ProbeTone,
                                          TympanometryGraphOptions = new TympanometryGraphOptions(other.TympanometryGraphOptions),
                                          BaselineStatus = other.BaselineStatus,
                                          GradientStatus = other.GradientStatus,
										  IsWideBand = other.IsWideBand
                                      };
            CtorHelper(new DelegateValueChooser<ITympanometryGraphConfiguration>(initializer));
        }

        /// <summary>
        /// Values come from objectSource through DeserializerValueChooser, and any value that comes
        /// back null is replaced with its default inside CtorHelper.
        /// </summary>
        public TympanometryGraphConfiguration (IObjectSource objectSource)
        {
            CtorHelper (new DeserializerValueChooser<ITympanometryGraphConfiguration> (objectSource));
        }

        /// <summary>
        /// Order matters: the factory must exist before the properties, and the properties must
        /// exist before the null checks and before the IsWideBand read that chooses the mapper and
        /// header.
        /// </summary>
        private void CtorHelper (IValueChooser<ITympanometryGraphConfiguration> initialValueChooser)
        {
            // The factory receives OnPropertyChangedEvent so the properties it creates can raise
            // change notification through this object.
            propertyFactory = new PropertyFactory<TympanometryGraphConfiguration>(OnPropertyChangedEvent);
			// Graph options use ChooseSerializable because they are a nested serializable object,
			// while the other values use Choose.
			propertyFactory.CreateProperty(TympanometryGraphOptionsPropertyName, out tympanometryGraphOptionsProperty, initialValueChooser.ChooseSerializable(p => p.TympanometryGraphOptions));
			propertyFactory.CreateProperty(TympanometryGraphLayoutPropertyName, out layoutProperty, initialValueChooser.Choose(p => p.Layout));
			propertyFactory.CreateProperty(TympanometryGraphProbeTonePropertyName, out probeToneProperty, initialValueChooser.Choose(p => p.ProbeTone));
			propertyFactory.CreateProperty(BaseLineStatusPropertyName, out baselineStatusProperty, initialValueChooser.Choose(p => p.BaselineStatus));
			propertyFactory.CreateProperty(GradientTypePropertyName, out gradientStatusProperty, initialValueChooser.Choose(p => p.GradientStatus));
            propertyFactory.CreateProperty(IsWideBandPropertyName, out isWideBandProperty, initialValueChooser.Choose(p => p.IsWideBand));
			

            // Null defaults cover five of the six properties; IsWideBand is a bool and gets no
            // check.
            if (layoutProperty.Value == null)
            {
                layoutProperty.Value = Ear.Right;
            }

            if (probeToneProperty.Value == null)
            {
                probeToneProperty.Value = Enumeration<IxtadorTympanometry.Domain.Model.ProbeTone>.DefaultValue;
            }

            if (tympanometryGraphOptionsProperty.Value == null)
            {
				tympanometryGraphOptionsProperty.Value = new TympanometryGraphOptions ();
            }

            if (baselineStatusProperty.Value == null)
            {
                baselineStatusProperty.Value = OnOff.On;
            }

            if (gradientStatusProperty.Value == null)
            {
                gradientStatusProperty.Value = GradientStatus.TympWithDaPa;
            }

			#region Configuration Items

            // Each mapper pairs enumeration values with strings for its configuration item.
            Mapper<Ear, string> earMapper = new Mapper<Ear, string> (Ear.AllEarTuples);
            // IsWideBand is read only here, at construction, so changing it later rebuilds neither
            // this mapper nor the Header.
            Mapper<IxtadorTympanometry.Domain.Model.ProbeTone, string> probeToneMapper = IsWideBand ? new Mapper<IxtadorTympanometry.Domain.Model.ProbeTone, string>(IxtadorTympanometry.Domain.Model.ProbeTone.WideBandStandardProbeToneTuples)
                											    								: new Mapper<IxtadorTympanometry.Domain.Model.ProbeTone, string>(IxtadorTympanometry.Domain.Model.ProbeTone.ProbeToneTuples);

			// Header also depends on IsWideBand, chosen once at construction.
			Header = IsWideBand ? Resources.WBStandardTympanometryPropertiesPhrase : Resources.DiagnosticTympanometryPropertiesPhrase;
			// The ear and probe-tone items bind to their properties through expressions, but the
			// options item receives the options object current at this moment, so assigning a new
			// TympanometryGraphOptions later leaves that item holding the earlier instance.
			ConfigurationItems = 
				new List<IConfigurationItem> 
				{
					new EnumerationConfigurationItem<TympanometryGraphConfiguration, Ear>
						(
							this, 
							p => p.Layout, 
							Resources.EarPhrase, 
							Resources.LayoutToolTip, 
							earMapper
						),
						
					new EnumerationConfigurationItem<TympanometryGraphConfiguration, IxtadorTympanometry.Domain.Model.ProbeTone>
						(
							this, 
							p => p.ProbeTone, 
							Resources.ProbeTonePhrase, 
							Resources.ProbeToneToolTip, 
							probeToneMapper
						), 

					new OptionsConfigurationItem<TympanometryGraphConfiguration, TympanometryGraphOptions>
						(
							this, 
							TympanometryGraphOptions, 
							Resources.GraphOptionsPhrase, 
							Resources.TympGraphOptionsToolTip
						), 
				};
			#endregion
        }

        #region IComponentConfiguration Implementation

		/// <summary>
		/// Set in CtorHelper; Dispose empties it.
		/// </summary>
		public System.Collections.Generic.List<IConfigurationItem> ConfigurationItems{ get; set; }

        public string Header { get; set; }

        #endregion

        #region ITympanometryGraphConfiguration Implementation

        /// <summary>
        /// Each of these accessors forwards to its factory Property, so reads and writes go through
        /// the factory's change tracking.
        /// </summary>
        public TympanometryGraphOptions TympanometryGraphOptions
        {
			get { return tympanometryGraphOptionsProperty.Value; }
			set { tympanometryGraphOptionsProperty.Value = value; }
        }

        public Ear Layout
        {
            get { return layoutProperty.Value; }
            set { layoutProperty.Value = value; }
        }

        public IxtadorTympanometry.Domain.Model.ProbeTone ProbeTone
        {
            get { return probeToneProperty.Value; }
            set { probeToneProperty.Value = value; }
        }

        /// <summary>
        /// A plain auto-property outside the factory, so it is not serialized by Serialize and is
        /// not counted by IsChanged.
        /// </summary>
        public AdmittanceStatus AdmittanceStatus { get; set; }

        public OnOff BaselineStatus
        {
            get { return baselineStatusProperty.Value; }
            set { baselineStatusProperty.Value = value; }
        }

        public GradientStatus GradientStatus
        {
            get { return gradientStatusProperty.Value; }
            set { gradientStatusProperty.Value = value; }
        }

        public bool IsWideBand
        {
            get { return isWideBandProperty.Value; }
            set { isWideBandProperty.Value = value; }
        }

        #endregion

        #region ICustomSerializable Implementation

        /// <summary>
        /// Writes the name, then the version, then the factory's properties, in that order.
        /// </summary>
        public virtual void Serialize (ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion (serializer, VersionValue);
            propertyFactory.Serialize (serializer);            
        }

        #endregion

        #region IChanged Implementation
        /// <summary>
        /// Covers only the properties created by the factory.
        /// </summary>
        public virtual bool IsChanged ()
        {
            return propertyFactory.IsChanged ();
        }

        public virtual void ResetIsChanged ()
        {
            propertyFactory.ResetIsChanged ();
        }
        #endregion


        #region IDisposable Implementation

        /// <summary>
        /// Disposes the factory first, then each configuration item, and clears the list, so
        /// ConfigurationItems is empty afterward.
        /// </summary>
        public virtual void Dispose ()
        {
            propertyFactory.Dispose ();
			ConfigurationItems.ForEach (item => item.Dispose ());
			ConfigurationItems.Clear();
        }

        #endregion

        /// <summary>
        /// Plain value holder that DelegateValueChooser reads through the interface lambdas in
        /// CtorHelper; it has no change tracking of its own.
        /// </summary>
        private class Initializer : ITympanometryGraphConfiguration
		{
            #region ITympanometryGraphConfiguration Implementation

                public TympanometryGraphOptions TympanometryGraphOptions { get; set; }

                public Ear Layout { get; set; }

                public IxtadorTympanometry.Domain.Model.AdmittanceStatus AdmittanceStatus { get; set; }

                public IxtadorTympanometry.Domain.Model.ProbeTone ProbeTone { get; set; }

                public OnOff BaselineStatus { get; set; }

                public GradientStatus GradientStatus { get; set; }

                public bool IsWideBand { get; set; }

            #endregion
		}

        /// <summary>
        /// Takes the property name from a member lambda, so a renamed property is caught at compile
        /// time and not left as a stale string.
        /// </summary>
        private static string GetPropertyName (Expression<System.Func<TympanometryGraphConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName (propertyExpression);
        }
    }
}

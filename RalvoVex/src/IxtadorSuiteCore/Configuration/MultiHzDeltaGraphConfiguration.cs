/*
 * Holds the settings for a multi-frequency delta graph: the ear it shows, the sub-test type and a
 * set of graph options. Each value lives in a property created by one property factory, which also
 * handles serialization and change tracking. All three constructors pass an IValueChooser to
 * CtorHelper, which creates the properties, fills in defaults and builds the editable items.
 * Loading picks a chooser by the stored version, and data stored as "1.0" is migrated after the
 * properties exist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	public class MultiHzDeltaGraphConfiguration : NotifyPropertyChanged, IComponentConfiguration, IDisposable, IMultiHzDeltaGraphConfiguration, ICustomSerializable, ISerializable, IChanged
	{
		/// <summary>
		/// Disposes the factory, then every configuration item, and empties the list so no disposed
		/// item stays reachable through this object.
		/// </summary>
		public void Dispose()
		{
			_propertyFactory.Dispose();
			ConfigurationItems.ForEach(item => item.Dispose());
			ConfigurationItems.Clear();
		}
		#region Construction

		[SuppressMessage("ReSharper", "ImplicitlyCapturedClosure")]
		public MultiHzDeltaGraphConfiguration()
		{
			var initializer = new Initializer
			{
				Layout = Ear.Right,
				SubTestType = MultiHzSubTestType.Delta,
				DeltaGraphOptions = new DeltaGraphOptions(),
			};
			CtorHelper(new DelegateValueChooser<IMultiHzDeltaGraphConfiguration>(initializer));
		}

		[SuppressMessage("ReSharper", "ImplicitlyCapturedClosure")]
		public MultiHzDeltaGraphConfiguration(MultiHzDeltaGraphConfiguration other)
		{
			// Layout and sub-test type are taken as they are, but the graph options are copied
			// into a new DeltaGraphOptions, so the two configurations never share one options
			// object.
			var initializer = new Initializer
			{
				Layout = other.Layout,
				SubTestType = other.SubTestType,
				DeltaGraphOptions = new DeltaGraphOptions(other.DeltaGraphOptions),
			};
			CtorHelper(new DelegateValueChooser<IMultiHzDeltaGraphConfiguration>(initializer));
		}

		public MultiHzDeltaGraphConfiguration(IObjectSource objectSource)
		{
			// CreateValueChooser reads the stored version and throws for anything but "1.1" or
			// "1.0", so construction stops before any property is created.
			var initialValueChooser = CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource"));
			CtorHelper(initialValueChooser);
			// OnCompletion must run after CtorHelper has filled the properties, because the "1.0"
			// migration reads and replaces DeltaGraphOptions.
			initialValueChooser.OnCompletion(this);

			// The items are built again here because OnCompletion may have assigned a new
			// DeltaGraphOptions object, while the options item from CtorHelper still points at the
			// earlier one.
			var earMapper = new Mapper<Ear, string>(Ear.EarTuples);
			var items = new List<IConfigurationItem>();
			items.Add(
				new EnumerationConfigurationItem<MultiHzDeltaGraphConfiguration, Ear>(
					this,
					p=>p.Layout,
					Resources.EarPhrase,
					Resources.LayoutToolTip,
					earMapper));
			items.Add(
				new OptionsConfigurationItem<MultiHzDeltaGraphConfiguration, DeltaGraphOptions>(
					this,
					DeltaGraphOptions,
					Resources.GraphOptionsPhrase,
					Resources.MultiHzDeltaGraphOptionsToolTip));

			ConfigurationItems = items;
		}

		[SuppressMessage("ReSharper", "ImplicitlyCapturedClosure")]
		private void CtorHelper(IValueChooser<IMultiHzDeltaGraphConfiguration> initialValueChooser)
		{
			// Only the layout property is given OnPropertyChangedEvent as a callback; the sub-test
			// type and graph options are created without it.
			_propertyFactory = new PropertyFactory<MultiHzDeltaGraphConfiguration>();
			_propertyFactory.CreateProperty(
				MultiHzSubTestTypePropertyName,
				out _multiHzSubTestTypeProperty,
				initialValueChooser.Choose(p=>p.SubTestType));
			_propertyFactory.CreateProperty(
				DeltaGraphLayoutPropertyName,
				out _layoutProperty,
				initialValueChooser.Choose(p=>p.Layout),
				OnPropertyChangedEvent);
			_propertyFactory.CreateProperty(
				DeltaGraphOptionsPropertyName,
				out _deltaGraphOptionsProperty,
				initialValueChooser.ChooseSerializable(p => p.DeltaGraphOptions));
			// Stored data may lack the ear or the sub-test type; a null is replaced by the right
			// ear or the delta sub-test, matching the parameterless constructor.
			if (Layout == null)
			{
				Layout = Ear.Right;
			}
			
			if (_multiHzSubTestTypeProperty.Value == null)
			{
				_multiHzSubTestTypeProperty.Value = MultiHzSubTestType.Delta;
			}
			
			Header = Resources.MultiHzDeltaGraphPropertiesPhrase;

			var earMapper = new Mapper<Ear, string>(Ear.EarTuples);

			// Two items are offered for editing: the ear, shown through a mapper built from
			// Ear.EarTuples, and the graph options object itself.
			var items = new List<IConfigurationItem>();
			items.Add(
				new EnumerationConfigurationItem<MultiHzDeltaGraphConfiguration, Ear>(
					this,
					p=>p.Layout,
					Resources.EarPhrase,
					Resources.LayoutToolTip,
					earMapper));
			items.Add(
				new OptionsConfigurationItem<MultiHzDeltaGraphConfiguration, DeltaGraphOptions>(
					this,
					DeltaGraphOptions,
					Resources.GraphOptionsPhrase,
					Resources.MultiHzDeltaGraphOptionsToolTip));

			ConfigurationItems = items;
		}

		#endregion

		#region Internal Serialization

		/// <summary>
		/// Always writes the current version "1.1", so data loaded as "1.0" is saved back in the
		/// newer format.
		/// </summary>
		public void Serialize(ISerializer serializer)
		{
			serializer.Name = Moniker;
			serializer.WriteVersion(VersionValue);

			_propertyFactory.Serialize(serializer);
		}

		/// <summary>
		/// Example: "1.1" gives a plain deserializer chooser, "1.0" gives the migrating
		/// Version10ToVersion11 chooser, and any other value, a newer one included, throws a
		/// FrameworkException.
		/// </summary>
		private static DeserializerValueChooser<MultiHzDeltaGraphConfiguration> CreateValueChooser(
			IObjectSource objectSource)
		{
			var version = objectSource.ReadVersion();
			if (version == VersionValue)
			{
				return new DeserializerValueChooser<MultiHzDeltaGraphConfiguration>(objectSource);
			}
			if (version == Version10ToVersion11.OldVersionValue)
			{
				return new Version10ToVersion11(objectSource);
			}
			throw new FrameworkException(SerializableUtil.NewerDataPhrase, "Multi-Hz Delta Graph Configuration");
		}
		#endregion

		#region Implementation of IComponentConfiguration

		public List<IConfigurationItem> ConfigurationItems { get; set; }
		
		public string Header { get; set; }

		public Ear Layout
		{
			get => _layoutProperty.Value;
			set => _layoutProperty.Value = value;
		}
		
		public MultiHzSubTestType SubTestType
		{
			get => _multiHzSubTestTypeProperty.Value;
			set => _multiHzSubTestTypeProperty.Value = value;
		}

		public DeltaGraphOptions DeltaGraphOptions
		{
			get => _deltaGraphOptionsProperty.Value;
			set => _deltaGraphOptionsProperty.Value = value;
		}

		#endregion

		#region IChanged implementation

		public bool IsChanged()
		{
			return _propertyFactory.IsChanged();
		}

		public void ResetIsChanged()
		{
			_propertyFactory.ResetIsChanged();
		}

		#endregion

		#region Private Part

		private PropertyFactory<MultiHzDeltaGraphConfiguration> _propertyFactory;
		private Property<Ear> _layoutProperty;
		private Property<DeltaGraphOptions> _deltaGraphOptionsProperty;
		private Property<MultiHzSubTestType> _multiHzSubTestTypeProperty;

		/// <summary>
		/// Names come from expressions on the properties themselves, so renaming a property also
		/// renames the key its factory property is created under.
		/// </summary>
		public static readonly string DeltaGraphLayoutPropertyName =
			GetPropertyName(p => p.Layout);
		public static readonly string DeltaGraphOptionsPropertyName =
			GetPropertyName(p => p.DeltaGraphOptions);

		public static readonly string MultiHzSubTestTypePropertyName =
			GetPropertyName(p => p.SubTestType);

		private static string GetPropertyName(
			Expression<Func<MultiHzDeltaGraphConfiguration, object>> propertyExpression)
		{
			return propertyExpression.GetPropertyName();
		}

		// ReSharper disable once ClassNeverInstantiated.Local
		private class Initializer : IMultiHzDeltaGraphConfiguration
		{
			public Ear Layout { get; set; }
			public MultiHzSubTestType SubTestType { get; set; }
			public DeltaGraphOptions DeltaGraphOptions { get; set; }
		}

		private const string VersionValue = "1.1";

		public const string Moniker = "MultiHzDeltaGraphConfiguration";

		/// <summary>
		/// Chooser for "1.0" data: it reads values like the normal deserializer, then in
		/// OnCompletion turns on the degrees graph wherever the plain delta graph was on.
		/// </summary>
		private class Version10ToVersion11 : DeserializerValueChooser<MultiHzDeltaGraphConfiguration>
		{
			public const string OldVersionValue = "1.0";

			public Version10ToVersion11(IObjectSource objectSource) : base(objectSource)
			{
				// Reads the version again and rejects anything but "1.0", so the migration cannot
				// run on data of another version.
				this.objectSource = objectSource.VerifyMandatoryArgument("objectSource");
				var version = this.objectSource.ReadVersion();
				if (version == null || !version.Equals(OldVersionValue))
				{
					throw new FrameworkException(
						SerializableUtil.NewerDataPhrase,
						Moniker);
				}
			}

			public override void OnCompletion(MultiHzDeltaGraphConfiguration configuration)
			{
				// Example: DeltaGraph selected and DeltaGraphDegrees not selected yields a new
				// options object with DeltaGraphDegrees selected; with DeltaGraph unselected the
				// copy keeps degrees unselected. Degrees already selected leaves the options
				// untouched.
				if (configuration.DeltaGraphOptions.DeltaGraphDegrees.IsSelected) return;
				var deltaGraphOptions = new DeltaGraphOptions(configuration.DeltaGraphOptions);
				deltaGraphOptions.DeltaGraphDegrees.IsSelected = deltaGraphOptions.DeltaGraph.IsSelected;
				configuration.DeltaGraphOptions = deltaGraphOptions;
			}
		}
		#endregion
	}
}

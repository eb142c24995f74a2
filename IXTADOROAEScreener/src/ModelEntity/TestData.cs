/*
 * TestData holds one test record as a set of properties that raise change notifications, all
 * created and owned by one PropertyFactory. Each constructor only picks a value chooser, either
 * one wrapping an ITestData or one reading from an IObjectSource. CtorHelper then asks that
 * chooser for every property's first value. Serialize writes the Moniker as the record name, then
 * hands the properties to the factory. Dispose releases the factory. The property name strings
 * used as keys are computed once, from lambda expressions.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;

namespace ValbeLia.IxtadorOAEScreener.ModelEntity
{
	public class TestData : NotifyPropertyChanged, Model.ITestData, ISerializable, IDisposable
	{
		/// <summary>
		/// Set as the serializer name in Serialize, so it labels every serialized TestData record.
		/// </summary>
		public const string Moniker = "TestData";

		#region Constructors

		public TestData()
		{
			// Passes null as the source record, so the chooser alone decides each starting value.
			CtorHelper(new DelegateValueChooser<Model.ITestData>(null));
		}

		public TestData(Model.ITestData data)
		{
			CtorHelper(new DelegateValueChooser<Model.ITestData>(data));
		}

		public TestData(IObjectSource objectSource)
		{
			CtorHelper(new DeserializerValueChooser<Model.ITestData>(objectSource));
		}

		#endregion

		#region Public Properties

		public string FrequencyLabel
		{
			get { return frequencyLabelProperty.Value; }
			set { frequencyLabelProperty.Value = value; }
		}

		public int L1
		{
			get { return l1Property.Value; }
			set { l1Property.Value = value; }
		}

		public int L2
		{
			get { return l2Property.Value; }
			set { l2Property.Value = value; }
		}

		public double Emission
		{
			get { return emissionProperty.Value; }
			set { emissionProperty.Value = value; }
		}

		public double NF
		{
			get { return nfProperty.Value; }
			set { nfProperty.Value = value; }
		}

		/// <summary>
		/// Backed by the field blocksProperty, whose name differs from this property's name.
		/// </summary>
		public double NumberOfBlockAcceptedPercent
		{
			get { return blocksProperty.Value; }
			set { blocksProperty.Value = value; }
		}

		public double SNR
		{
			get { return snrProperty.Value; }
			set { snrProperty.Value = value; }
		}

		public Result Result
		{
			get { return resultProperty.Value; }
			set { resultProperty.Value = value; }
		}

		#endregion

		private void CtorHelper(IValueChooser<Model.ITestData> valueChooser)
		{
			// The factory must exist before any CreateProperty call below, and it sends every
			// property change to OnPropertyChangedEvent.
			propertyFactory = new PropertyFactory<TestData>(OnPropertyChangedEvent);

			// Each call pairs a static name key with a backing field and the chooser's starting
			// value; the same key is what Serialize writes and the deserializing chooser reads.
			propertyFactory.CreateProperty(FrequencyLabelPropertyName, out frequencyLabelProperty,
				valueChooser.Choose(x => x.FrequencyLabel));
			propertyFactory.CreateProperty(L1PropertyName, out l1Property,
				valueChooser.Choose(x => x.L1));
			propertyFactory.CreateProperty(L2PropertyName, out l2Property,
				valueChooser.Choose(x => x.L2));
			propertyFactory.CreateProperty(EmissionPropertyName, out emissionProperty,
				valueChooser.Choose(x => x.Emission));
			propertyFactory.CreateProperty(NFPropertyName, out nfProperty,
				valueChooser.Choose(x => x.NF));
			propertyFactory.CreateProperty(NumberOfBlockAcceptedPercentPropertyName, out blocksProperty,
				valueChooser.Choose(x => x.NumberOfBlockAcceptedPercent));
			propertyFactory.CreateProperty(SNRPropertyName, out snrProperty,
				valueChooser.Choose(x => x.SNR));
			propertyFactory.CreateProperty(ResultPropertyName, out resultProperty,
				valueChooser.Choose(x => x.Result));
		}

		/// <summary>
		/// Serialize this object to the supplied serializer.
		/// </summary>
		/// <param name="serializer">The serializer.</param>
		public virtual void Serialize(ISerializer serializer)
		{
			// The name is set before the factory writes the property values.
			serializer.Name = Moniker;

			propertyFactory.Serialize(serializer);
		}

		/// <summary>
		/// Dispose this object
		/// </summary>
		public  void Dispose()
		{
			// Only the factory is disposed; the property fields were all made through it.
			propertyFactory.Dispose();
		}


		#region Private Properties

		private PropertyFactory<TestData> propertyFactory;

		private Property<string> frequencyLabelProperty;
		private Property<int> l1Property;
		private Property<int> l2Property;
		private Property<double> emissionProperty;
		private Property<double> nfProperty;
		private Property<double> blocksProperty;
		private Property<double> snrProperty;
		private Property<Result> resultProperty;

		#endregion
		#region Private Static Methods/Properties

		/// <summary>
		/// Turns a lambda such as x =&gt; x.NF into its member name through TypeUtil, so renaming a
		/// property also changes its key.
		/// </summary>
		private static string GetPropertyName(Expression<Func<TestData, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		#endregion

		/// <summary>
		/// These static initializers run before any constructor, so CtorHelper always sees the
		/// names filled in.
		/// </summary>
		public static string FrequencyLabelPropertyName = GetPropertyName(x => x.FrequencyLabel);
		public static string NFPropertyName = GetPropertyName(x => x.NF);
		public static string NumberOfBlockAcceptedPercentPropertyName = GetPropertyName(x => x.NumberOfBlockAcceptedPercent);
		public static string SNRPropertyName = GetPropertyName(x => x.SNR);
		public static string ResultPropertyName = GetPropertyName(x => x.Result);
		public static string EmissionPropertyName = GetPropertyName(x => x.Emission);
		public static string L1PropertyName = GetPropertyName(x => x.L1);
		public static string L2PropertyName = GetPropertyName(x => x.L2);
	}
}

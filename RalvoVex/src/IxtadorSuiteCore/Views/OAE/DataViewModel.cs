/*
 * Turns one ITestData row into bindable properties for the SNR data table. The constructor
 * registers each property with a factory and then copies the row's values once through Initialize.
 * Zero L1 or L2 levels become empty strings, and an Error result is shown as NoResult. Only
 * FrequencyLabel can be changed from outside afterwards.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
	/// <summary>
	/// Data structure bound to the SNR data table
	/// </summary>
	public class DataViewModel :
		ViewModel
	{
		#region Data members

		/// <summary>
		/// Names are read from lambda expressions via TypeUtil, so they follow property renames and
		/// key each property in the factory.
		/// </summary>
		public static string FrequencyLabelPropertyName = GetPropertyName(x => x.FrequencyLabel);
		public static string L1PropertyName = GetPropertyName(x => x.L1);
		public static string L2PropertyName = GetPropertyName(x => x.L2);
		public static string EmissionPropertyName = GetPropertyName(x => x.Emission);
		public static string NFPropertyName = GetPropertyName(x => x.NF);
		public static string NumberOfBlockAcceptedPercentPropertyName = GetPropertyName(x => x.NumberOfBlockAcceptedPercent);
		public static string SNRPropertyName = GetPropertyName(x => x.SNR);
		public static string ResultPropertyName = GetPropertyName(x => x.Result);

		#endregion

		#region Data properties

		/// <summary>
		/// The property factory for this View Model
		/// </summary>
		private PropertyFactory<DataViewModel> propertyFactory;

		private Property<string> frequencyLabelProperty;
		private Property<string> l1Proeprty;
		private Property<string> l2Proeprty;
		private Property<double> emissionProperty;
		private Property<double> nfProperty;
		private Property<double> numberOfBlockAcceptedProperty;
		private Property<double> snrProperty;
		private Property<Result> resultProperty;

		#endregion

		#region Constructor

		public DataViewModel(ITestData data)
		{
			propertyFactory = new PropertyFactory<DataViewModel>(OnPropertyChangedEvent);

			propertyFactory.CreateProperty(FrequencyLabelPropertyName, out frequencyLabelProperty);
			propertyFactory.CreateProperty(L1PropertyName, out l1Proeprty);
			propertyFactory.CreateProperty(L2PropertyName, out l2Proeprty);
			propertyFactory.CreateProperty(EmissionPropertyName, out emissionProperty);
			propertyFactory.CreateProperty(NFPropertyName, out nfProperty);
			propertyFactory.CreateProperty(NumberOfBlockAcceptedPercentPropertyName, out numberOfBlockAcceptedProperty);
			propertyFactory.CreateProperty(SNRPropertyName, out snrProperty);
			// Result starts as NoResult; the other properties keep the factory's defaults until
			// Initialize runs.
			propertyFactory.CreateProperty(ResultPropertyName, out resultProperty, Result.NoResult);

			// Initialize has to follow every CreateProperty call, because its setters write
			// through the property fields that those calls fill in.
			Initialize(data);
		}

		#endregion Constructor

		#region Bound properties

		public string FrequencyLabel
		{
			get { return frequencyLabelProperty.Value; }
			set { frequencyLabelProperty.Value = value; }
		}

		public string L1
		{
			get { return l1Proeprty.Value; }
			private set { l1Proeprty.Value = value; }
		}

		public string L2
		{
			get { return l2Proeprty.Value; }
			private set { l2Proeprty.Value = value; }
		}

		public double Emission
		{
			get { return emissionProperty.Value; }
			private set { emissionProperty.Value = value; }
		}

		public double NF
		{
			get { return nfProperty.Value; }
			private set { nfProperty.Value = value; }
		}

		public double NumberOfBlockAcceptedPercent
		{
			get { return numberOfBlockAcceptedProperty.Value; }
			private set { numberOfBlockAcceptedProperty.Value = value; }
		}

		public double SNR
		{
			get { return snrProperty.Value; }
			private set { snrProperty.Value = value; }
		}

		public Result Result
		{
			get { return resultProperty.Value; }
			private set { resultProperty.Value = value; }
		}

		#endregion

		#region Private methods

		private void Initialize(ITestData data)
		{
			FrequencyLabel = data.FrequencyLabel;
			// A zero level is shown as an empty cell and any other value as its text; for example,
			// 65 becomes "65" and 0 becomes "".
			L1 = data.L1 == 0 ? string.Empty : Convert.ToString(data.L1);
			L2 = data.L2 == 0 ? string.Empty : Convert.ToString(data.L2);
			Emission = data.Emission;
			NF = data.NF;
			NumberOfBlockAcceptedPercent = data.NumberOfBlockAcceptedPercent;
			// SNR is copied as is; unlike in BarChartViewModel, a NaN value is not replaced by 0
			// here.
			SNR = data.SNR;
			// An Error result is displayed as NoResult; every other result value passes through
			// unchanged.
			Result = Equals(data.Result, Result.Error) ? Result.NoResult : data.Result;
		}

		/// <summary>
		/// Private here, unlike the public helpers in the chart view models, so other classes
		/// cannot build names from DataViewModel expressions.
		/// </summary>
		private static string GetPropertyName(Expression<Func<DataViewModel, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		#endregion

		#region IDisposable Members

		public override void Dispose()
		{
			// Base disposal runs before the factory releases its properties.
			base.Dispose();
			this.propertyFactory.Dispose();
		}

		#endregion
	}
}

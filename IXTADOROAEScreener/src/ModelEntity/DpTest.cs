/*
 * Defines the DP and TE test entities, each extending OAEScreenerTest with two double-valued
 * properties. Each has a default, a copy and a deserializing constructor, and each hands a
 * matching value chooser to CtorHelper. Serialization, change tracking and disposal run the base
 * class step and then the same step on the property factory. ToString appends a tab-separated
 * table of the test data rows to the base text.
 */
using System;
using System.Linq.Expressions;
using System.Text;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;

namespace ValbeLia.IxtadorOAEScreener.ModelEntity
{
	public partial class DpTest : OAEScreenerTest, IDpTest, IComparable
	{
		#region Construction
		/// <summary>
		/// The default constructor passes a chooser with no source test. Only this constructor sets
		/// ShowNormData to true; the copy and deserializing constructors leave it as the other
		/// steps set it.
		/// </summary>
		public DpTest() : base() { CtorHelper(new DelegateValueChooser<IDpTest>(null)); ShowNormData = true; }

		public DpTest(IDpTest test) : base(test) { CtorHelper(new DelegateValueChooser<IDpTest>(test)); }

		public DpTest(IObjectSource objectSource) : base(objectSource) { CtorHelper(new DeserializerValueChooser<IDpTest>(objectSource)); }

		public const string Moniker = "DpTest";
		#endregion

		#region Propertys
		public double TargetP1 { get { return targetP1Property.Value; } set { targetP1Property.Value = value; } }
		public double TargetP2 { get { return targetP2Property.Value; } set { targetP2Property.Value = value; } }
		#endregion

		#region ITest
		/// <summary>
		/// Clone goes through the copy constructor, so the new test's values come from this one via
		/// a DelegateValueChooser.
		/// </summary>
		public override ITest Clone() { return new DpTest(this); }

		public override string ToString()
		{
			var note = new StringBuilder(base.ToString());

			// The header columns line up with the row format below. Emission, NF and SNR are
			// printed with one decimal, e.g. 12.345 as 12.3, followed by the result.
			note.Append("\tF2\tL1\tL2\tDP\tNF\tSNR\tResult\n");

			foreach (var testData in TestDataList)
				note.AppendFormat("\t{0}\t{1}\t{2}\t{3:F1}\t{4:F1}\t{5:F1}\t{6}\n", testData.FrequencyLabel, testData.L1, testData.L2, testData.Emission, testData.NF, testData.SNR, testData.Result);
			return note.ToString();
		}
		#endregion

		#region Property Names
		/// <summary>
		/// Computed once from the lambda by TypeUtil, giving the property name as a string without
		/// a hard-coded literal.
		/// </summary>
		public static string TargetP1PropertyName = GetPropertyName(x => x.TargetP1);
		public static string TargetP2PropertyName = GetPropertyName(x => x.TargetP2);
		#endregion

		#region ISerializable
		protected override void Serialize(ISerializer serializer, bool asBatchData)
		{
			// Name is set to Moniker, the key under which OAEScreenerObjectFactory registers the
			// deserializing constructor, so a written record can be read back as a DpTest.
			serializer.Name = Moniker;
			base.Serialize(serializer, asBatchData);
			propertyFactory.Serialize(serializer);
		}
		#endregion

		#region IChangeable
		public override bool IsChanged()
		{
			// The test counts as changed if either the base fields or the property factory report
			// a change. ResetIsChanged below clears both so the two stay in step.
			return base.IsChanged() || propertyFactory.IsChanged();
		}

		public override void ResetIsChanged()
		{
			base.ResetIsChanged();
			propertyFactory.ResetIsChanged();
		}
		#endregion

		#region Implementation

		static string GetPropertyName(Expression<Func<DpTest, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName<DpTest>(propertyExpression);
		}

		#region IDisposable
		public override void Dispose()
		{
			base.Dispose();

			// Must be disposed - !!!
			propertyFactory.Dispose();
		}
		#endregion

		/// <summary>
		/// The overrides above serialize through it, check and reset its change state, and dispose
		/// it with this test.
		/// </summary>
		PropertyFactory<DpTest> propertyFactory;

		Property<double> targetP1Property;
		Property<double> targetP2Property;
		#endregion
	}

	public partial class TeTest : OAEScreenerTest, ITeTest, IComparable
	{
		#region Construction
		/// <summary>
		/// The default and copy constructors set Version to CurrentVersion, but the deserializing
		/// one does not, so a test read from a source keeps the version the base and CtorHelper
		/// give it.
		/// </summary>
		public TeTest() : base() { CtorHelper(new DelegateValueChooser<ITeTest>(null)); Version = CurrentVersion; }

		public TeTest(ITeTest test) : base(test) { CtorHelper(new DelegateValueChooser<ITeTest>(test)); Version = CurrentVersion; }

		public TeTest(IObjectSource objectSource) : base(objectSource) { CtorHelper(new DeserializerValueChooser<ITeTest>(objectSource)); }

		public const string Moniker = "TeTest";
		#endregion

		#region Propertys
		public double TargetP { get { return targetPProperty.Value; } set { targetPProperty.Value = value; } }
		public double TePeak { get { return tePeakProperty.Value; } set { tePeakProperty.Value = value; } }
		#endregion

		#region ITest
		public override ITest Clone() { return new TeTest(this); }

		public override string ToString()
		{
			var note = new StringBuilder(base.ToString());

			// TE rows have a single level column, filled from L1, with no second level.
			note.Append("\tF\tL\tTE\tNF\tSNR\tResult\n");

			foreach (var testData in TestDataList)
				note.AppendFormat("\t{0}\t{1}\t{2:F1}\t{3:F1}\t{4:F1}\t{5}\n", testData.FrequencyLabel, testData.L1, testData.Emission, testData.NF, testData.SNR, testData.Result);
			return note.ToString();
		}
		#endregion

		#region Property Names
		public static string TargetPPropertyName = GetPropertyName(x => x.TargetP);
		public static string TePeakPropertyName = GetPropertyName(x => x.TePeak);
		#endregion

		#region ISerializable
		protected override void Serialize(ISerializer serializer, bool asBatchData)
		{
			// This is the moniker registered for TeTest in OAEScreenerObjectFactory, so records
			// tagged with it are rebuilt by the deserializing constructor.
			serializer.Name = Moniker;
			base.Serialize(serializer, asBatchData);
			propertyFactory.Serialize(serializer);
		}
		#endregion

		#region IChangeable
		public override bool IsChanged()
		{
			return base.IsChanged() || propertyFactory.IsChanged();
		}

		public override void ResetIsChanged()
		{
			base.ResetIsChanged();
			propertyFactory.ResetIsChanged();
		}
		#endregion

		#region Implementation

		static string GetPropertyName(Expression<Func<TeTest, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName<TeTest>(propertyExpression);
		}

		#region IDisposable
		public override void Dispose()
		{
			base.Dispose();

			// Must be disposed - !!!
			propertyFactory.Dispose();
		}
		#endregion

		PropertyFactory<TeTest> propertyFactory;

		Property<double> targetPProperty;
		Property<double> tePeakProperty;

		#endregion
	}
}

using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
	/// <summary>
	/// Represents a Wide-band Tab test.
	/// </summary>
	public class WBUserTab : TympanometryWideBandProperties, IWBUserTab
	{
		/// <summary>
		/// Name of <see cref="SubTestTypePropertyName"/> property.
		/// </summary>
		public static readonly string SubTestTypePropertyName = GetPropertyName(x => x.WideBandSubTestType);

		/// <summary>
		/// Name of <see cref="ItemPropertyName"/> property.
		/// </summary>
		public static readonly string ItemPropertyName = GetPropertyName(x => x.Item);

		/// <summary>
		/// Name of <see cref="WbtAveragePeakPropertyName"/> property.
		/// </summary>
		public static readonly string WbtAveragePeakPropertyName = GetPropertyName(x => x.WbtAveragePeak);

		/// <summary>
		/// Name of <see cref="AbsTabDataPropertyName"/> property.
		/// </summary>
		public static readonly string AbsTabDataPropertyName = GetPropertyName(x => x.WBAbsData);

		/// <summary>
		/// Name of <see cref="WbDiffDataPropertyName"/> property.
		/// </summary>
		public static readonly string WbDiffDataPropertyName = GetPropertyName(x => x.WBDiffData);

		/// <summary>
		/// Name of <see cref="WBStandardTympanometryPropertyName"/> property.
		/// </summary>
		public static readonly string WBStandardTympanometryPropertyName = GetPropertyName(x => x.WideBandStandardTympanometry);

		/// <summary>
		/// Tag/Kind to use for deserializing objects of this type. Pertinent when deserializing.
		/// </summary>
		public const string Moniker = "WBUserTab";

		const string VersionValue = "1.0";

		PropertyFactory<WBUserTab> propertyFactory;
		Property<WideBandSubTestType> subTestTypeProperty;
		Property<object> itemProperty;
		Property<WbtAveragePeak> wbtAveragePeakProperty;
		Property<WBAbsData> absTabDataProperty;
		Property<WBDiffData> wbDiffDataProperty;
		Property<WideBandStandardTympanometry> wbstandardTympanometryProperty;

		/// <summary>
		/// Constructs a new instance of <see cref="WBUserTab"/> with default values.
		/// </summary>
		public WBUserTab()
		{
			CtorHelper(new DelegateValueChooser<WBUserTab>());
		}

		/// <summary>
		/// Constructs a new <see cref="WBUserTab"/> as a copy of the other model.
		/// </summary>
		/// <param name="other"> Model to copy. </param>
		/// <exception cref="ArgumentNullException"> other is null. </exception>
		public WBUserTab(WBUserTab other) :
			base(other)
		{
			CtorHelper(new DelegateValueChooser<WBUserTab>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
		}

		/// <summary>
		/// Constructs a new <see cref="WBUserTab"/>, using the specified <paramref name="objectSource"/>.
		/// Used for deserialization.
		/// </summary>
		/// <param name="objectSource"> Object to hydrate this with. </param>
		/// <exception cref="ArgumentNullException"> objectSource is null. </exception>
		/// <exception cref="FrameworkException"> Something has gone wrong, refer to inner exception. </exception>
		public WBUserTab(IObjectSource objectSource) : base(objectSource)
		{
			var valueChooser = CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource)));

			CtorHelper(valueChooser);

			// The same chooser instance must run OnCompletion after CtorHelper has pulled every
			// property from it; a new chooser here would complete against nothing.
			valueChooser.OnCompletion(this); // must be same valueChooser used in CtorHelper

			// ignore change events generated from property initialization automatically
			propertyFactory.ResetIsChanged();
		}

		/// <summary>
		/// Helper method to eliminate duplicated code in ctors.
		/// </summary>
		/// <param name="initialValueChooser"> Something to choose initial values. </param>
		protected void CtorHelper(IValueChooser<WBUserTab> initialValueChooser)
		{
			propertyFactory = new PropertyFactory<WBUserTab>(this.OnPropertyChangedEvent);

			propertyFactory.CreateProperty(SubTestTypePropertyName, out subTestTypeProperty, initialValueChooser.Choose(x => x.WideBandSubTestType));
			propertyFactory.CreateProperty(WbtAveragePeakPropertyName, out wbtAveragePeakProperty, initialValueChooser.ChooseSerializable(x => x.WbtAveragePeak));
			propertyFactory.CreateProperty(AbsTabDataPropertyName, out absTabDataProperty, initialValueChooser.ChooseSerializable(x => x.WBAbsData));
			propertyFactory.CreateProperty(WbDiffDataPropertyName, out wbDiffDataProperty, initialValueChooser.ChooseSerializable(x => x.WBDiffData));
			propertyFactory.CreateProperty(WBStandardTympanometryPropertyName, out wbstandardTympanometryProperty, initialValueChooser.ChooseSerializable(x => x.WideBandStandardTympanometry));

			propertyFactory.CreateProperty(ItemPropertyName, out itemProperty, initialValueChooser.ChooseSerializable(x => x.Item));

			// Item is never serialized, so after a load it is null and is rebuilt here from the
			// one payload property that matches the sub-test type. A copy made through the copy
			// constructor keeps the Item chosen from the source, so these branches run only when
			// Item comes back null.
			if (Equals(this.WideBandSubTestType, WideBandSubTestType.WBT) && itemProperty.Value == null)
			{
				// The payload is cloned so that Item and WbtAveragePeak hold separate objects;
				// Dispose releases both, so sharing one instance would dispose it twice.
				itemProperty.Value = wbtAveragePeakProperty.Value?.Clone();
			}

			if (Equals(this.WideBandSubTestType, WideBandSubTestType.Absorbance) && itemProperty.Value == null)
			{
				itemProperty.Value = absTabDataProperty.Value?.Clone();
			}

			if (Equals(this.WideBandSubTestType, WideBandSubTestType.Diff) && itemProperty.Value == null)
			{
				itemProperty.Value = wbDiffDataProperty.Value?.Clone();
			}

			// The four standard sub-types share one payload property and differ only in sub-test
			// type. The null check on the standard payload keeps SetupWideBandStandardTymp from
			// being reached with nothing to copy, unlike the three branches above, which leave
			// Item null when their payload is null.
			if ((Equals(this.WideBandSubTestType, WideBandSubTestType.WBStandard226) ||
				Equals(this.WideBandSubTestType, WideBandSubTestType.WBStandard678) ||
				Equals(this.WideBandSubTestType, WideBandSubTestType.WBStandard800) ||
				Equals(this.WideBandSubTestType, WideBandSubTestType.WBStandard1000)) &&
				wbstandardTympanometryProperty.Value != null && itemProperty.Value == null)
			{
				SetupWideBandStandardTymp();
			}
		}

		/// <summary>
		/// The test's description.
		/// </summary>
		public override string TestDescription
		{
			get { return Moniker; }
		}

		/// <summary>
		/// Whether or not the test is empty. A test is empty when it has no results.
		/// </summary>
		public override bool IsEmpty { get; }

		/// <summary>
		/// The sub-test name of this test.
		/// </summary>
		public WideBandSubTestType WideBandSubTestType
		{
			get { return subTestTypeProperty.Value; }
			set { subTestTypeProperty.Value = value; }
		}

		/// <summary>
		/// Wide-band Tympanometry data.
		/// </summary>
		public object Item
		{
			get { return itemProperty.Value; }
			set { itemProperty.Value = value; }
		}

		/// <summary>
		/// Get or set <see cref="WbtAveragePeak"/>.
		/// </summary>
		public WbtAveragePeak WbtAveragePeak
		{
			get { return wbtAveragePeakProperty.Value; }
			set { wbtAveragePeakProperty.Value = value; }
		}

		/// <summary>
		/// Get or set <see cref="WBAbsData"/>.
		/// </summary>
		public WBAbsData WBAbsData
		{
			get { return absTabDataProperty.Value; }
			set { absTabDataProperty.Value = value; }
		}

		/// <summary>
		/// Get or set <see cref="WBDiffData"/>.
		/// </summary>
		public WBDiffData WBDiffData
		{
			get { return wbDiffDataProperty.Value; }
			set { wbDiffDataProperty.Value = value; }
		}

		/// <summary>
		/// Standard WB Tym File Data.
		/// </summary>
		public WideBandStandardTympanometry WideBandStandardTympanometry
		{
			get => wbstandardTympanometryProperty.Value;
			set
			{
				wbstandardTympanometryProperty.Value = value;
				// The flag is written on the value just stored, when that value is not null.
				if (wbstandardTympanometryProperty.Value != null)
				{
					wbstandardTympanometryProperty.Value.IsWideBandTympanometry = true;
				}
			}
		}

		/// <summary>
		/// Builds Item as a DiagnosticTympanometry copied field by field from the standard payload,
		/// with OriginatingDevice always set to TympStarPro2 whatever the source held. Peaks are
		/// added as the same instances, while XY pairs are rebuilt as new objects.
		/// </summary>
		void SetupWideBandStandardTymp()
		{
			if (wbstandardTympanometryProperty.Value == null)
			{
				return;
			}

			DiagnosticTympanometry tempStandardTympanometry = new DiagnosticTympanometry
			{
				CreationDate = wbstandardTympanometryProperty.Value.CreationDate,
				Ear = wbstandardTympanometryProperty.Value.Ear,
				ProbeTone = wbstandardTympanometryProperty.Value.ProbeTone,
				EarCanalVolumeOrC1 = wbstandardTympanometryProperty.Value.EarCanalVolumeOrC1,
				StartPressure = wbstandardTympanometryProperty.Value.StartPressure,
				InstrumentDescription = wbstandardTympanometryProperty.Value.InstrumentDescription,
				InstrumentSerialNumber = wbstandardTympanometryProperty.Value.InstrumentSerialNumber,
				OriginatingDevice = TympanometerTypes.TympStarPro2,
				ProbeSerialNumber = wbstandardTympanometryProperty.Value.ProbeSerialNumber,
				ExaminerName = wbstandardTympanometryProperty.Value.ExaminerName,
				Reliability = wbstandardTympanometryProperty.Value.Reliability,
				InstrumentCalibrationDate = wbstandardTympanometryProperty.Value.InstrumentCalibrationDate,
				GradientStatus = wbstandardTympanometryProperty.Value.GradientStatus,
				AdmittanceStatus = wbstandardTympanometryProperty.Value.AdmittanceStatus,
				BaselineStatus = wbstandardTympanometryProperty.Value.BaselineStatus,
				OrigBaselineStatus = wbstandardTympanometryProperty.Value.OrigBaselineStatus,
				YAxisMinimum = wbstandardTympanometryProperty.Value.YAxisMinimum,
				YAxisMaximum = wbstandardTympanometryProperty.Value.YAxisMaximum,
				BaselineConfiguration = wbstandardTympanometryProperty.Value.BaselineConfiguration
			};


			foreach (DiagnosticLine line in wbstandardTympanometryProperty.Value.Lines)
			{
				DiagnosticLine tline = new DiagnosticLine
				{
					TestDateTime = line.TestDateTime,
					Volume = line.Volume,
					VolumeGradient = line.VolumeGradient,
					PressureGradient = line.PressureGradient,
					GradientStatus = line.GradientStatus,
					Gradient = line.Gradient,
					AdmittanceStatus = line.AdmittanceStatus,
					PeakCompliance = line.PeakCompliance,
					PeakPressure = line.PeakPressure,
					PressureRange = line.PressureRange,
					PressureRate = line.PressureRate,
					SweepDirection = line.SweepDirection,
					TympanogramTypeY = line.TympanogramTypeY,
					TympanogramSubTypeY = line.TympanogramSubTypeY,
					TympanogramTypeBg = line.TympanogramTypeBg,
				};

				foreach (TympanometryPeak item in line.Peaks)
				{
					tline.Add(item);
				}
				// This is a temporary list of fresh XyPair copies. Each copy is disposed and the
				// list cleared once tline has been given it, so tline must take what it needs from
				// the list during Add.
				var pairCopies = new System.Collections.Generic.List<XyPair>();

				foreach (XyPair pair in line.XyPairs)
				{
					var x = pair.X;
					var y = pair.Y;
					var phase = pair.Phase;
					var objPair = new XyPair(x, y, phase);
					pairCopies.Add(objPair);
				}

				tline.Add(pairCopies);

				tempStandardTympanometry.Add(tline);

				foreach (var item in pairCopies)
				{
					item.Dispose();
				}

				pairCopies.Clear();
			}

			itemProperty.Value = tempStandardTympanometry;
		}

		static string GetPropertyName(Expression<Func<WBUserTab, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName<WBUserTab>(propertyExpression);
		}

		static DeserializerValueChooser<WBUserTab> CreateValueChooser(IObjectSource objectSource)
		{
			// Only the exact string "1.0" is accepted. Any other value, including a missing one,
			// is rejected as newer data rather than read under the current layout.
			objectSource.Choose("Version", out string versionString);

			if (versionString != VersionValue)
			{
				throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
			}

			return new DeserializerValueChooser<WBUserTab>(objectSource);
		}

		/// <summary>
		/// Whether or not this is the same kind as the other, other than for equality reasons.
		/// </summary>
		/// <param name="other"> The other object to check if this is the same kind as. This may be null. </param>
		/// <returns> True if <paramref name="other"/> is the same kind as this object, false otherwise. </returns>
		public override bool IsSameKind(IKind other)
		{
			// Returns false for null or any other type before any member is read.
			if (!(other is WBUserTab otherWbtest))
			{
				return false;
			}

			// can compare any 2 items
			if (Equals(otherWbtest.WideBandSubTestType, WideBandSubTestType) &&
				(WbtAveragePeak?.IsSameKind(otherWbtest.WbtAveragePeak) ?? otherWbtest.WbtAveragePeak == null) &&
				(WBAbsData?.IsSameKind(otherWbtest.WBAbsData) ?? otherWbtest.WBAbsData == null) &&
			(WBDiffData?.IsSameKind(otherWbtest.WBDiffData) ?? otherWbtest.WBDiffData == null) &&
				(WideBandStandardTympanometry?.IsSameKind(otherWbtest.WideBandStandardTympanometry) ?? otherWbtest.WideBandStandardTympanometry == null))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Constructs a copy of this.
		/// </summary>
		/// <returns> A copy of this. </returns>
		public override ITest Clone()
		{
			return new WBUserTab(this);
		}

		/// <summary>
		/// Compares this object to another object for equality.
		/// </summary>
		/// <param name="obj"> The other object to compare to this object. This may be null. </param>
		/// <returns> True if the other object is the same value as this object, false otherwise. </returns>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			var other = obj as WBUserTab;

			// Equality covers the base properties and every property held by the factory,
			// including Item and the payloads that Serialize skips for the current sub-test type.
			return other != null &&
				base.Equals(obj) &&
				propertyFactory.Equals(other.propertyFactory);
		}

		/// <summary>
		/// Gets the hash code of this object.
		/// </summary>
		/// <returns> Hash Code. </returns>
		public override int GetHashCode()
		{
			// ReSharper disable once NonReadonlyMemberInGetHashCode
			return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
		}

		/// <summary>
		/// Uses the specified serializer to serialize this to it.
		/// </summary>
		/// <param name="serializer"> To add properties of this object to. Serializer.Name is also set. </param>
		public override void Serialize(ISerializer serializer)
		{
			if (serializer == null)
			{
				return;
			}

			foreach (IModelProperty item in propertyFactory.Properties)
			{
				// Item is always skipped because it is derived from a payload in CtorHelper when
				// loading.
				if (Equals(item.Name, ItemPropertyName))
				{
					continue;
				}

				// For each sub-test type only its own payload is written; the other payload
				// properties are skipped so a saved result holds a single data set. A sub-test
				// type outside these cases writes every payload property.
				if (Equals(this.WideBandSubTestType, WideBandSubTestType.WBT) &&
					(Equals(item.Name, AbsTabDataPropertyName) ||
					Equals(item.Name, WbDiffDataPropertyName) ||
					Equals(item.Name, WBStandardTympanometryPropertyName)))
				{
					continue;
				}

				if (Equals(this.WideBandSubTestType, WideBandSubTestType.Absorbance) &&
					(Equals(item.Name, WbtAveragePeakPropertyName) ||
					Equals(item.Name, WbDiffDataPropertyName) ||
					Equals(item.Name, WBStandardTympanometryPropertyName)))
				{
					continue;
				}

				if (Equals(this.WideBandSubTestType, WideBandSubTestType.Diff) &&
					(Equals(item.Name, WbtAveragePeakPropertyName) ||
					Equals(item.Name, AbsTabDataPropertyName) ||
					Equals(item.Name, WBStandardTympanometryPropertyName)))
				{
					continue;
				}

				// The four standard probe-tone types all write only the standard tympanometry
				// payload.
				if ((Equals(this.WideBandSubTestType, WideBandSubTestType.WBStandard226) ||
					Equals(this.WideBandSubTestType, WideBandSubTestType.WBStandard678) ||
					Equals(this.WideBandSubTestType, WideBandSubTestType.WBStandard800) ||
					Equals(this.WideBandSubTestType, WideBandSubTestType.WBStandard1000)) &&
					(Equals(item.Name, WbtAveragePeakPropertyName) ||
					Equals(item.Name, AbsTabDataPropertyName) ||
					Equals(item.Name, WbDiffDataPropertyName)))
				{
					continue;
				}

				item.Serialize(serializer);
			}

			// Because of the possibility of multiple derived types using em. Must be set AFTER serializing own contents.
			serializer.Name = Moniker;

			// must always have a version
			SerializableUtil.WriteVersion(serializer, VersionValue);
		}

		/// <summary>
		/// Performs object-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public override void Dispose()
		{
			// Item is disposed through a cast matching the sub-test type. If the type was changed
			// after Item was set, the cast yields null and Item is left undisposed.
			if (Equals(this.WideBandSubTestType, WideBandSubTestType.WBT))
			{
				(itemProperty.Value as WbtAveragePeak)?.Dispose();
			}

			if (Equals(this.WideBandSubTestType, WideBandSubTestType.Absorbance))
			{
				(itemProperty.Value as WBAbsData)?.Dispose();
			}

			if (Equals(this.WideBandSubTestType, WideBandSubTestType.Diff))
			{
				(itemProperty.Value as WBDiffData)?.Dispose();
			}

			if (Equals(this.WideBandSubTestType, WideBandSubTestType.WBStandard226) ||
				Equals(this.WideBandSubTestType, WideBandSubTestType.WBStandard678) ||
				Equals(this.WideBandSubTestType, WideBandSubTestType.WBStandard800) ||
				Equals(this.WideBandSubTestType, WideBandSubTestType.WBStandard1000))
			{
				(itemProperty.Value as DiagnosticTympanometry)?.Dispose();
			}

			// The payloads are disposed separately from Item. Item is a clone or a rebuilt copy,
			// so it is a different object from these.
			wbtAveragePeakProperty.Value?.Dispose();
			absTabDataProperty.Value?.Dispose();
			wbDiffDataProperty.Value?.Dispose();
			wbstandardTympanometryProperty.Value?.Dispose();
			// The factory is disposed after the values it holds have been released, and the base
			// is disposed last.
			propertyFactory.Dispose();
			base.Dispose();
		}
	}
}

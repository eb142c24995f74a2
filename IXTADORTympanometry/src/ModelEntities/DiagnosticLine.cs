/*
 * Models one tympanometry measurement line as a set of named properties, all created and held by a
 * single PropertyFactory. The factory gets the change callback, serializes the properties and
 * supplies equality and hash codes. The constructors differ only in where the first values come
 * from: no source, another line, or a deserialization source, each wrapped in a value chooser that
 * CtorHelper asks once per property. XY pairs are kept twice: a private working list that Add and
 * Remove edit, and the property, which is reassigned from ObjectUtil.Clone of that list after each
 * change. Peaks and ETF shifts have no working list and are appended straight into the property's
 * list, and Dispose releases the factory and each contained pair, peak and shift.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using System.Linq.Expressions;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// Equals and GetHashCode delegate to propertyFactory, while IsSameKind lists each property by
    /// hand. A new property registered only in CtorHelper is therefore not covered by IsSameKind
    /// until it is added there too.
    /// </summary>
    public class DiagnosticLine : NotifyPropertyChanged, IDiagnosticLine, ISerializable, IComparable, IDisposable
    {
        /// <summary>
        /// Name assigned to the serializer in Serialize, after the factory has written the
        /// properties.
        /// </summary>
        public const string Moniker = "Line";

        /// <summary>
        /// Version string written by Serialize through SerializableUtil.WriteVersion, following the
        /// properties and the name.
        /// </summary>
        private const string VersionValue = "1.3";

        #region PropertyNames

        /// <summary>
        /// Each key comes from a lambda that selects the property, passed through GetPropertyName
        /// to TypeUtil, rather than from a string literal. CtorHelper registers each property with
        /// the factory under these same keys.
        /// </summary>
        public static readonly string CursorYPropertyName = GetPropertyName(x => x.CursorY);
        public static readonly string AdmittancePropertyName = GetPropertyName(x => x.AdmittanceStatus);
        public static readonly string PressureRangePropertyName = GetPropertyName(x => x.PressureRange);
        public static readonly string PressureRatePropertyName = GetPropertyName(x => x.PressureRate);
        public static readonly string PressureRateValuePropertyName = GetPropertyName(x => x.PressureRateValue);
        public static readonly string PeakCompliancePropertyName = GetPropertyName(x => x.PeakCompliance);
        public static readonly string PeakPressurePropertyName = GetPropertyName(x => x.PeakPressure);
        public static readonly string SweepDirectionPropertyName = GetPropertyName(x => x.SweepDirection);
        public static readonly string GradientPropertyName = GetPropertyName(x => x.Gradient);
        public static readonly string XyPairsPropertyName = GetPropertyName(x => x.XyPairs);
        public static readonly string PeaksPropertyName = GetPropertyName(x => x.Peaks);
        public static readonly string VolumePropertyName = GetPropertyName(x => x.Volume);
        public static readonly string VolumeGradientPropertyName = GetPropertyName(x => x.VolumeGradient);
        public static readonly string PressureGradientPropertyName = GetPropertyName(x => x.PressureGradient);
        public static readonly string EtfShiftsPropertyName = GetPropertyName(x => x.EtfShifts);
        public static readonly string GradientStatusPropertyName = GetPropertyName(x => x.GradientStatus);
        public static readonly string TympanogramTypeYPropertyName = GetPropertyName(x => x.TympanogramTypeY);
        public static readonly string TympanogramSubTypeYPropertyName = GetPropertyName(x => x.TympanogramSubTypeY);
        public static readonly string TympanogramTypeBgPropertyName = GetPropertyName(x => x.TympanogramTypeBg);
        public static readonly string TestDateTimePropertyName = GetPropertyName(x => x.TestDateTime);

        #endregion

        #region Properties

        /// <summary>
        /// Created in CtorHelper with OnPropertyChangedEvent as its callback. It creates every
        /// Property field below and is the basis of Equals, GetHashCode, Serialize,
        /// CreateStateSnapshot and the first step of Dispose.
        /// </summary>
        private PropertyFactory<DiagnosticLine> propertyFactory;

        private Property<double?> cursorYProperty;
        private Property<AdmittanceStatus> admittanceProperty;
        private Property<PressureRange> pressureRangeProperty;
        private Property<PressureRate> pressureRateProperty;
        private Property<double?> pressureRateValueProperty;
        private Property<double?> peakComplianceProperty;
        private Property<Pressure> peakPressureProperty;
        private Property<SweepDirection> sweepDirectionProperty;
        private Property<double?> gradientProperty;
        private Property<List<XyPair>> xyPairsProperty;
        /// <summary>
        /// Working list that the XyPair overloads of Add and Remove edit; it is never returned to
        /// callers. After each successful change the property receives ObjectUtil.Clone of it. It
        /// starts from the property's first value, or as an empty list when that value is null.
        /// </summary>
        private List<XyPair> xyPairs;
        private Property<double> volumeProperty;
        private Property<List<TympanometryPeak>> peaksProperty;
        private Property<double> volumeGradientProperty;
        private Property<double> pressureGradientProperty;
        private Property<List<EtfShift>> etfShiftsProperty;
        private Property<string> tympanogramTypeYProperty;
        private Property<string> tympanogramSubTypeYProperty;
        private Property<string> tympanogramTypeBgProperty;
        private Property<DateTime> testDateTimeProperty;
        private Property<GradientStatus> gradientStatusProperty;

        #endregion

        #region Constructors

        /// <summary>
        /// Passes a chooser built over a null line, so the first values here depend wholly on how
        /// DelegateValueChooser handles a missing source.
        /// </summary>
        public DiagnosticLine()
        {
            CtorHelper(new DelegateValueChooser<DiagnosticLine>(default(DiagnosticLine)));
        }

        /// <summary>
        /// The other line goes through ArgumentUtil.VerifyMandatoryArgument before being wrapped.
        /// Each property's first value is then chosen through the same selector lambdas that
        /// CtorHelper uses for every constructor.
        /// </summary>
        public DiagnosticLine(DiagnosticLine other)
        {
            CtorHelper(new DelegateValueChooser<DiagnosticLine>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Same path as the copy constructor, but a DeserializerValueChooser answers the selector
        /// lambdas from objectSource instead of from another line.
        /// </summary>
        public DiagnosticLine(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<DiagnosticLine>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Shared by all three constructors. Each CreateProperty call registers one property under
        /// its name key, stores the created Property in the out field, and takes the first value
        /// from the chooser via a selector lambda.
        /// </summary>
        private void CtorHelper(IValueChooser<DiagnosticLine> initialTympanometryValueChooser)
        {
            // The factory must exist before any CreateProperty call, so it is built first with the
            // change callback every property will share.
            propertyFactory = new PropertyFactory<DiagnosticLine>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(CursorYPropertyName, out cursorYProperty, initialTympanometryValueChooser.Choose(x => x.CursorY));
            propertyFactory.CreateProperty(AdmittancePropertyName, out admittanceProperty, initialTympanometryValueChooser.Choose(x => x.AdmittanceStatus));
            propertyFactory.CreateProperty(PressureRangePropertyName, out pressureRangeProperty, initialTympanometryValueChooser.Choose(x => x.PressureRange));
            propertyFactory.CreateProperty(PressureRatePropertyName, out pressureRateProperty, initialTympanometryValueChooser.Choose(x => x.PressureRate));
            propertyFactory.CreateProperty(PressureRateValuePropertyName, out pressureRateValueProperty, initialTympanometryValueChooser.Choose(x => x.PressureRateValue));
            propertyFactory.CreateProperty(PeakCompliancePropertyName, out peakComplianceProperty, initialTympanometryValueChooser.Choose(x => x.PeakCompliance));
            propertyFactory.CreateProperty(PeakPressurePropertyName, out peakPressureProperty, initialTympanometryValueChooser.Choose(x => x.PeakPressure));
            propertyFactory.CreateProperty(SweepDirectionPropertyName, out sweepDirectionProperty, initialTympanometryValueChooser.Choose(x => x.SweepDirection));
            propertyFactory.CreateProperty(GradientPropertyName, out gradientProperty, initialTympanometryValueChooser.Choose(x => x.Gradient));
            propertyFactory.CreateProperty(XyPairsPropertyName, out xyPairsProperty, initialTympanometryValueChooser.Choose(x => x.XyPairs));
            propertyFactory.CreateProperty(PeaksPropertyName, out peaksProperty, initialTympanometryValueChooser.Choose(x => x.Peaks));
            propertyFactory.CreateProperty(VolumePropertyName, out volumeProperty, initialTympanometryValueChooser.Choose(x => x.Volume));
            propertyFactory.CreateProperty(VolumeGradientPropertyName, out volumeGradientProperty, initialTympanometryValueChooser.Choose(x => x.VolumeGradient));
            propertyFactory.CreateProperty(PressureGradientPropertyName, out pressureGradientProperty, initialTympanometryValueChooser.Choose(x => x.PressureGradient));
            propertyFactory.CreateProperty(EtfShiftsPropertyName, out etfShiftsProperty, initialTympanometryValueChooser.Choose(x => x.EtfShifts));
            propertyFactory.CreateProperty(TympanogramTypeYPropertyName, out tympanogramTypeYProperty, initialTympanometryValueChooser.Choose(x => x.TympanogramTypeY));
            propertyFactory.CreateProperty(TympanogramSubTypeYPropertyName, out tympanogramSubTypeYProperty, initialTympanometryValueChooser.Choose(x => x.TympanogramSubTypeY));
            propertyFactory.CreateProperty(TympanogramTypeBgPropertyName, out tympanogramTypeBgProperty, initialTympanometryValueChooser.Choose(x => x.TympanogramTypeBg));
            propertyFactory.CreateProperty(TestDateTimePropertyName, out testDateTimeProperty, initialTympanometryValueChooser.Choose(x => x.TestDateTime));
            propertyFactory.CreateProperty(GradientStatusPropertyName, out gradientStatusProperty, initialTympanometryValueChooser.Choose(x => x.GradientStatus));

            // Built last because it reads xyPairsProperty, which only holds its first value after
            // the CreateProperty call above. A null value yields an empty list, so the XyPair Add
            // and Remove overloads never work on null.
            var xyPairsList = xyPairsProperty.Value;
            xyPairs = xyPairsList == null ? new List<XyPair>() : ObjectUtil.Clone(xyPairsList);
        }

        #endregion

        #region Methods

        public double? CursorY
        {
            get { return cursorYProperty.Value; }
            set { cursorYProperty.Value = value; }
        }

        public AdmittanceStatus AdmittanceStatus
        {
            get { return admittanceProperty.Value; }
            set { admittanceProperty.Value = value; }
        }

        public PressureRange PressureRange
        {
            get { return pressureRangeProperty.Value; }
            set { pressureRangeProperty.Value = value; }
        }

        public PressureRate PressureRate
        {
            get { return pressureRateProperty.Value; }
            set { pressureRateProperty.Value = value; }
        }

        public double? PressureRateValue
        {
            get { return pressureRateValueProperty.Value; }
            set { pressureRateValueProperty.Value = value; }
        }

        public double? PeakCompliance
        {
            get { return peakComplianceProperty.Value; }
            set { peakComplianceProperty.Value = value; }
        }

        public Pressure PeakPressure
        {
            get { return peakPressureProperty.Value; }
            set { peakPressureProperty.Value = value; }
        }

        public SweepDirection SweepDirection
        {
            get { return sweepDirectionProperty.Value; }
            set { sweepDirectionProperty.Value = value; }
        }

        public double? Gradient
        {
            get { return gradientProperty.Value; }
            set { gradientProperty.Value = value; }
        }

        /// <summary>
        /// Read-only. Callers change pairs only through Add and Remove, which assign a new value to
        /// this property rather than editing the one it returns.
        /// </summary>
        public IEnumerable<XyPair> XyPairs
        {
            get { return xyPairsProperty.Value; }
        }

        /// <summary>
        /// Returns the property's own list typed as IEnumerable. Add(TympanometryPeak) appends to
        /// this same list in place and never assigns a new value.
        /// </summary>
        public IEnumerable<TympanometryPeak> Peaks
        {
            get { return peaksProperty.Value; }
        }

        /// <summary>
        /// Like Peaks, backed by a list that Add(EtfShift) extends in place.
        /// </summary>
        public IEnumerable<EtfShift> EtfShifts
        {
            get { return etfShiftsProperty.Value; }
        }

        public string TympanogramTypeY
        {
            get { return tympanogramTypeYProperty.Value; }
            set { tympanogramTypeYProperty.Value = value; }
        }

        public string TympanogramSubTypeY
        {
            get { return tympanogramSubTypeYProperty.Value; }
            set { tympanogramSubTypeYProperty.Value = value; }
        }

        public string TympanogramTypeBg
        {
            get { return tympanogramTypeBgProperty.Value; }
            set { tympanogramTypeBgProperty.Value = value; }
        }

        public double Volume
        {
            get { return volumeProperty.Value; }
            set { volumeProperty.Value = value; }
        }

        public double VolumeGradient
        {
            get { return volumeGradientProperty.Value; }
            set { volumeGradientProperty.Value = value; }
        }

        public double PressureGradient
        {
            get { return pressureGradientProperty.Value; }
            set { pressureGradientProperty.Value = value; }
        }

        public DateTime TestDateTime
        {
            get { return testDateTimeProperty.Value; }
            set { testDateTimeProperty.Value = value; }
        }

        public GradientStatus GradientStatus
        {
            get { return gradientStatusProperty.Value; }
            set { gradientStatusProperty.Value = value; }
        }

        /// <summary>
        /// Compares the relevant content of this instance with the passed in instance.
        /// </summary>
        /// <param name="other">the instance to compare with</param>
        /// <returns>true if the passed in instance is of the same kind, false otherwise.</returns>
        public bool IsSameKind(DiagnosticLine other)
        {
            var otherLine = other;
            if (otherLine == null)
            {
                return false;
            }
            // Scalar properties are compared with the static object.Equals, so value types are
            // boxed and compared by value, and two null nullable values count as equal. For
            // example, CursorY null on both lines passes, while 1.0 against null returns false at
            // once.
            if (!Equals(CursorY, otherLine.CursorY))
            {
                return false;
            }
            if (!Equals(AdmittanceStatus, otherLine.AdmittanceStatus))
            {
                return false;
            }
            if (!Equals(PressureRange, otherLine.PressureRange))
            {
                return false;
            }
            if (!Equals(PressureRate, otherLine.PressureRate))
            {
                return false;
            }
            if (!Equals(PressureRateValue, otherLine.PressureRateValue))
            {
                return false;
            }
            if (!Equals(PeakCompliance, otherLine.PeakCompliance))
            {
                return false;
            }
            if (!Equals(PeakPressure, otherLine.PeakPressure))
            {
                return false;
            }
            if (!Equals(SweepDirection, otherLine.SweepDirection))
            {
                return false;
            }
            if (!Equals(Gradient, otherLine.Gradient))
            {
                return false;
            }
            if (!Equals(TympanogramTypeY, otherLine.TympanogramTypeY))
            {
                return false;
            }
            if (!Equals(TympanogramSubTypeY, otherLine.TympanogramSubTypeY))
            {
                return false;
            }
            if (!Equals(TympanogramTypeBg, otherLine.TympanogramTypeBg))
            {
                return false;
            }
            if (!Equals(Volume, otherLine.Volume))
            {
                return false;
            }
            if (!Equals(VolumeGradient, otherLine.VolumeGradient))
            {
                return false;
            }
            if (!Equals(PressureGradient, otherLine.PressureGradient))
            {
                return false;
            }
            if (!Equals(TestDateTime, otherLine.TestDateTime))
            {
                return false;
            }
            if (!Equals(GradientStatus, otherLine.GradientStatus))
            {
                return false;
            }
            // After a count check, pairs are compared in order, position by position, on X, Y and
            // Phase only. The same pairs in a different order make the lines differ, since index i
            // of one list is matched only with index i of the other.
            List<XyPair> xyPairList = xyPairsProperty.Value.ToList();
            List<XyPair> otherXyPairList = otherLine.XyPairs.ToList();
            if (xyPairList.Count != otherXyPairList.Count)
            {
                return false;
            }
            for (int i = 0; i < xyPairList.Count; i++)
            {
                if (!Equals(xyPairList[i].X, otherXyPairList[i].X))
                {
                    return false;
                }
                if (!Equals(xyPairList[i].Y, otherXyPairList[i].Y))
                {
                    return false;
                }
                if (!Equals(xyPairList[i].Phase, otherXyPairList[i].Phase))
                {
                    return false;
                }
            }
            // Peaks match when the counts agree and each position has equal Admittance, Impedance,
            // Pressure and Phase. With two peaks per line, up to eight field checks run before
            // moving on.
            var peaksList = Peaks.ToList();
            var otherPeaksList = otherLine.Peaks.ToList();
            if (peaksList.Count != otherPeaksList.Count)
            {
                return false;
            }
            for (var i = 0; i < peaksList.Count; i++)
            {
                if (!Equals(peaksList[i].Admittance, otherPeaksList[i].Admittance))
                {
                    return false;
                }
                if (!Equals(peaksList[i].Impedance, otherPeaksList[i].Impedance))
                {
                    return false;
                }
                if (!Equals(peaksList[i].Pressure, otherPeaksList[i].Pressure))
                {
                    return false;
                }
                if (!Equals(peaksList[i].Phase, otherPeaksList[i].Phase))
                {
                    return false;
                }
            }
            // ETF shifts are checked the same way, on Admittance and Pressure only. Reaching the
            // final return means every scalar and all three lists matched.
            var etfShiftList = EtfShifts.ToList();
            var otherEtfShiftList = otherLine.EtfShifts.ToList();
            if (etfShiftList.Count != otherEtfShiftList.Count)
            {
                return false;
            }
            for (var i = 0; i < etfShiftList.Count; i++)
            {
                if (!Equals(etfShiftList[i].Admittance, otherEtfShiftList[i].Admittance))
                {
                    return false;
                }
                if (!Equals(etfShiftList[i].Pressure, otherEtfShiftList[i].Pressure))
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Adds the given peak to the list of peaks.
        /// </summary>
        /// <param name="peak">the peak to add</param>
        /// <returns>true if the peak was successfully added, false otherwise</returns>
        public bool Add(TympanometryPeak peak)
        {
            // A null peak is rejected with false and nothing is appended.
            if (peak == null)
            {
                return false;
            }
            // Appends into the list the property already holds. No new value is assigned, so the
            // property's setter is not used here.
            peaksProperty.Value.Add(peak);
            return true;
        }

        /// <summary>
        /// Adds the given shift to the list of shifts.
        /// </summary>
        /// <param name="shift">the shift to add</param>
        /// <returns>true if the shift was successfully added, false otherwise</returns>
        public bool Add(EtfShift shift)
        {
            if (shift == null)
            {
                return false;
            }
            // Same in-place append as for peaks; the property keeps the same list.
            etfShiftsProperty.Value.Add(shift);
            return true;
        }

        /// <summary>
        /// Edits the working list, then replaces the property value with ObjectUtil.Clone of it, so
        /// each added pair costs one assignment to xyPairsProperty. A null pair returns false and
        /// leaves both lists as they were.
        /// </summary>
        public bool Add(XyPair xyPair)
        {
            if(xyPair == null)
            {
                return false;
            }
            xyPairs.Add(xyPair);
            xyPairsProperty.Value = ObjectUtil.Clone(xyPairs);
            return true;
        }

        /// <summary>
        /// Appends the whole sequence with one AddRange and assigns the property once, not once per
        /// pair. A null sequence is ignored without any result, unlike the single-pair overload,
        /// which returns false.
        /// </summary>
        public void Add(IEnumerable<XyPair> xyPairsToAdd)
        {
            if(xyPairsToAdd == null)
            {
                return;
            }
            xyPairs.AddRange(xyPairsToAdd);
            xyPairsProperty.Value = ObjectUtil.Clone(xyPairs);
        }

        /// <summary>
        /// List.Remove takes out the first element whose Equals matches. The property is reassigned
        /// only when something was removed, so a pair that is not present leaves it unchanged and
        /// returns false.
        /// </summary>
        public bool Remove(XyPair xyPair)
        {
            bool result = xyPairs.Remove(xyPair);
            if(result)
            {
                xyPairsProperty.Value = ObjectUtil.Clone(xyPairs);
            }
            return result;
        }

        /// <summary>
        /// Serializes this line.
        /// </summary>
        /// <param name="serializer">the serializer to serialize this line with</param>
        public void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored without any error.
            if (serializer == null)
            {
                return;
            }
            // The factory writes all registered properties first; the name and version are set on
            // the serializer afterwards.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// The same reference short-circuits to true. Any object that is not a DiagnosticLine, null
        /// included, gives false; otherwise the result is whatever propertyFactory.Equals reports
        /// for the two factories.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            var other = obj as DiagnosticLine;
            return other != null && propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Shows only the type name and the factory-based hash code. CreateStateSnapshot adds the
        /// factory's own text.
        /// </summary>
        public override string ToString()
        {
            Type type = typeof(DiagnosticLine);
            return string.Format("{0}: Hash Code = {1}", type.Name, GetHashCode());
        }

        /// <summary>
        /// Uses the same factory as Equals, so equality and hash codes rest on one source.
        /// </summary>
        public override int GetHashCode()
        {
            return propertyFactory.GetHashCode();
        }

        /// <summary>
        /// Joins the base class's ToString with the factory's text. Through the null-conditional
        /// call, a missing factory adds an empty string after the comma, because string
        /// concatenation treats null as empty.
        /// </summary>
        public string CreateStateSnapshot()
        {
            return base.ToString() + ", " + propertyFactory?.ToString();
        }

        /// <summary>
        /// Wraps TypeUtil.GetPropertyName for lambdas over DiagnosticLine; only the static name
        /// fields call it, during static initialization.
        /// </summary>
        private static string GetPropertyName(Expression<Func<DiagnosticLine, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }


        #endregion

        #region IComparable implementation

        /// <summary>
        /// Orders lines by TestDateTime ascending via DateTime.CompareTo, so an earlier test gives
        /// a negative result. For example, a line tested at 09:00 compared with one at 10:00 on the
        /// same day returns a value below zero.
        /// </summary>
        public int CompareTo(object other)
        {
            // Anything that is not a DiagnosticLine, null included, compares as equal (0) and does
            // not throw.
            if (!(other is DiagnosticLine))
            {
                return 0;
            }
            DiagnosticLine otherTympanogram = (DiagnosticLine)other;
            return TestDateTime.CompareTo(otherTympanogram.TestDateTime);
        }

        /// <summary>
        /// Releases needed memory allocation.
        /// </summary>
        public void Dispose()
        {
            // The factory is disposed first; then each XyPair, ETF shift and peak held by the
            // properties is disposed and its list cleared.
            propertyFactory.Dispose();
            // Works on the property's current pairs list; the working list xyPairs is not touched
            // here.
            foreach (var element in xyPairsProperty.Value)
            {
                element.Dispose();
            }
            xyPairsProperty.Value?.Clear();
            // Shifts are disposed through List.ForEach and peaks through foreach. Both lists are
            // cleared afterwards, so the line no longer refers to the disposed items.
            if (etfShiftsProperty.Value != null)
            {
                etfShiftsProperty.Value.ForEach(shift => shift.Dispose());
                etfShiftsProperty.Value.Clear();
            }
            if (peaksProperty.Value != null)
            {
                foreach (var element in peaksProperty.Value)
                {
                    element.Dispose();
                }
                peaksProperty.Value.Clear();
            }
        }

        #endregion
    }
}

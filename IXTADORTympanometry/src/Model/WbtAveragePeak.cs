/*
 * Defines a wide-band tympanometry result record holding pressure, absorbance, a frequency value,
 * a sub-test type, client age, ear-canal volume, graph lines and three curve-visibility flags,
 * each stored as a change-notifying property made by one shared property factory. Every
 * constructor funnels into CtorHelper, which receives a value chooser that supplies the initial
 * values: none, another instance, or a deserialization source that first passes a version check.
 * IsSameKind compares these fields one by one, down to every point of every graph line, while
 * Equals, GetHashCode and Serialize work through the factory. The file also declares two
 * enumeration types of graph-line and graph kinds, and a class that holds a fixed list of
 * integers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using NLog;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    /// <summary>
    /// Values live in Property objects owned by propertyFactory rather than in plain fields, so
    /// reads and writes go through the factory's change notification, equality, hashing and
    /// serialization.
    /// </summary>
    public class WbtAveragePeak : TympanometryWideBandProperties, IWbtAveragePeak
    {
        /// <summary>
        /// Written as the serializer's Name in Serialize and passed with the exception when a
        /// stored version is not accepted.
        /// </summary>
        public const string Moniker = "WbtAveragePeak";
        /// <summary>
        /// CreateValueChooser accepts stored data only when its "Version" entry equals this string
        /// exactly.
        /// </summary>
        private const string VersionValue = "1.0";


        /// <summary>
        /// Created first in CtorHelper, and every Property field below is assigned through its
        /// CreateProperty calls, so none of them exist before CtorHelper runs.
        /// </summary>
        private PropertyFactory<WbtAveragePeak> propertyFactory;
        private Property<int> pressureProperty;
        private Property<double> absorbanceProperty;
        private Property<int> wbtFrequencyProperty;
        private Property<WideBandSubTestType> subTestTypeProperty;
        private Property<SuiteClientAge> clientAgeProperty;
        private Property<double> earCanalVolumeOrC1Property;
        private Property<ObservableCollection<WideBandGraphLine>> wbtLinesProperty;
        private Property<bool> showWbtCurveProperty;
        private Property<bool> showFrequencyCurveProperty;
        private Property<bool> showCustAvgCurveProperty;

        /// <summary>
        /// These names are read from the property expressions, so they follow a property rename and
        /// serve as the keys passed to CreateProperty; being static, they are set before any
        /// constructor uses them.
        /// </summary>
        public static readonly string PressurePropertyName = GetPropertyName(x => x.Pressure);
        public static readonly string AbsorbancePropertyName = GetPropertyName(x => x.Absorbance);
        public static readonly string WbtFrequencyPropertyName = GetPropertyName(x => x.WbtFrequency);
        public static readonly string SubTestTypePropertyName = GetPropertyName(x => x.WideBandSubTestType);
        public static readonly string ClientAgePropertyName = GetPropertyName(x => x.ClientAge);
        public static readonly string EarCanalVolumeOrC1PropertyName = GetPropertyName(x => x.EarCanalVolumeOrC1);
        public static readonly string WBTLinesPropertyName = GetPropertyName(x => x.WideBandGraphLines);
        public static readonly string ShowWbtCurvePropertyName = GetPropertyName(x => x.ShowWbtCurve);
        public static readonly string ShowFrequencyCurvePropertyName = GetPropertyName(x => x.ShowFrequencyCurve);
        public static readonly string ShowCustAvgCurvePropertyName = GetPropertyName(x => x.ShowCustAvgCurve);

        /// <summary>
        /// Passes null as the instance to copy from, so the chooser has no source object for its
        /// initial values.
        /// </summary>
        public WbtAveragePeak()
        {
            CtorHelper(new DelegateValueChooser<WbtAveragePeak>(null));
        }

        /// <summary>
        /// The base copy runs first, then the argument check, and the chooser then takes each
        /// initial value from the other instance.
        /// </summary>
        public WbtAveragePeak(WbtAveragePeak other)
            : base(other)
        {
            CtorHelper(new DelegateValueChooser<WbtAveragePeak>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        /// <summary>
        /// Reads the stored data through a deserializing chooser; CreateValueChooser throws before
        /// any property is created if the version does not match.
        /// </summary>
        public WbtAveragePeak(IObjectSource objectSource)
            : base(objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))));
        }

        /// <summary>
        /// Every constructor calls this once; the chooser decides where each property's starting
        /// value comes from.
        /// </summary>
        protected void CtorHelper(IValueChooser<WbtAveragePeak> initialValueChooser)
        {
            // The factory gets OnPropertyChangedEvent so that setting any property created below
            // raises a change notification.
            propertyFactory = new PropertyFactory<WbtAveragePeak>(OnPropertyChangedEvent);


            propertyFactory.CreateProperty(PressurePropertyName, out pressureProperty,
                initialValueChooser.Choose(x => x.Pressure));

            propertyFactory.CreateProperty(AbsorbancePropertyName, out absorbanceProperty,
                initialValueChooser.Choose(x => x.Absorbance));

            propertyFactory.CreateProperty(WbtFrequencyPropertyName, out wbtFrequencyProperty,
                initialValueChooser.Choose(x => x.WbtFrequency));

            propertyFactory.CreateProperty(SubTestTypePropertyName, out subTestTypeProperty,
                initialValueChooser.Choose(x => x.WideBandSubTestType));


            // Client age is read with ChooseSerializable and the graph lines with
            // ChooseCollection, while the plain values use Choose.
            propertyFactory.CreateProperty(ClientAgePropertyName, out clientAgeProperty,
                initialValueChooser.ChooseSerializable(x => x.ClientAge));

            propertyFactory.CreateProperty(EarCanalVolumeOrC1PropertyName, out earCanalVolumeOrC1Property,
                initialValueChooser.Choose(x => x.EarCanalVolumeOrC1));

            propertyFactory.CreateProperty(WBTLinesPropertyName, out wbtLinesProperty,
                initialValueChooser.ChooseCollection(x => x.WideBandGraphLines));

            propertyFactory.CreateProperty(ShowWbtCurvePropertyName, out showWbtCurveProperty,
              initialValueChooser.Choose(x => x.ShowWbtCurve));

            propertyFactory.CreateProperty(ShowFrequencyCurvePropertyName, out showFrequencyCurveProperty,
               initialValueChooser.Choose(x => x.ShowFrequencyCurve));

            propertyFactory.CreateProperty(ShowCustAvgCurvePropertyName, out showCustAvgCurveProperty,
               initialValueChooser.Choose(x => x.ShowCustAvgCurve));
        }

        public int Pressure
        {
            get => pressureProperty.Value;
            set => pressureProperty.Value = value;
        }
        public double Absorbance
        {
            get => absorbanceProperty.Value;
            set => absorbanceProperty.Value = value;
        }
        public int WbtFrequency
        {
            get => wbtFrequencyProperty.Value;
            set => wbtFrequencyProperty.Value = value;
        }
        public SuiteClientAge ClientAge
        {
            get => clientAgeProperty.Value;
            set => clientAgeProperty.Value = value;
        }
        public double EarCanalVolumeOrC1
        {
            get => earCanalVolumeOrC1Property.Value;
            set => earCanalVolumeOrC1Property.Value = value;
        }

        public WideBandSubTestType WideBandSubTestType
        {
            get => subTestTypeProperty.Value;
            set => subTestTypeProperty.Value = value;
        }
        public ObservableCollection<WideBandGraphLine> WideBandGraphLines
        {
            get => wbtLinesProperty.Value;
            set => wbtLinesProperty.Value = value;
        }
        public bool ShowWbtCurve
        {
            get => showWbtCurveProperty.Value;
            set => showWbtCurveProperty.Value = value;
        }
        public bool ShowFrequencyCurve
        {
            get => showFrequencyCurveProperty.Value;
            set => showFrequencyCurveProperty.Value = value;
        }
        public bool ShowCustAvgCurve
        {
            get => showCustAvgCurveProperty.Value;
            set => showCustAvgCurveProperty.Value = value;
        }

        public override string TestDescription => "WBT Average Peak";
        /// <summary>
        /// This auto-property has no setter and is never assigned in this class, so it keeps the
        /// default false.
        /// </summary>
        public override bool IsEmpty { get; }


        /// <summary>
        /// Returns true only when the other object is a WbtAveragePeak whose graph lines, curve
        /// flags and scalar values all match this one; state held by the base class is not compared
        /// here.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            if (!(other is WbtAveragePeak w))
            {
                return false;
            }

            // A null line collection on only one side fails at once; if both are null, the line
            // comparison is skipped and only the flags and scalar values decide.
            if (w.WideBandGraphLines == null && WideBandGraphLines != null)
            {
                return false;
            }

            if (w.WideBandGraphLines != null && WideBandGraphLines == null)
            {
                return false;
            }

            // The three visibility flags must match before any line points are compared.
            if (w.ShowCustAvgCurve != ShowCustAvgCurve)
            {
                return false;
            }

            if (w.ShowFrequencyCurve != ShowFrequencyCurve)
            {
                return false;
            }

            if (w.ShowWbtCurve != ShowWbtCurve)
            {
                return false;
            }

            if (w.WideBandGraphLines != null && WideBandGraphLines != null)
            {
                // The other side's lines are copied to a list so they can be read by index next to
                // this collection.
                var wideBandGraphLinesThat = w.WideBandGraphLines.ToList();
                if (wideBandGraphLinesThat.Count != WideBandGraphLines?.Count)
                {
                    return false;
                }
                if (WideBandGraphLines?.Count > 0)
                {
                    if (w.WideBandGraphLines?.Count > 0 && WideBandGraphLines.Count == w.WideBandGraphLines.Count)
                    {
                        for (int i = 0; i < WideBandGraphLines.Count; i++)
                        {
                            // These counts are null when a line or its XyPairs is null, so a null
                            // line and a line without a pair list give the same count here, and the pair
                            // lists below are read null-safely.
                            int? thatCount = wideBandGraphLinesThat[i]?.XyPairs?.ToList().Count;
                            int? thisCount = WideBandGraphLines[i]?.XyPairs?.ToList().Count;
                            if (thatCount != thisCount)
                            {
                                return false;
                            }

                            // Each side's point list is copied again for every line, so the
                            // indexed reads below work on snapshots.
                            var thatXyPair = w.WideBandGraphLines.ToList()[i]?.XyPairs?.ToList();
                            var thisXyPair = WideBandGraphLines.ToList()[i]?.XyPairs?.ToList();
                            // A null point list on only one side fails; when both are null, none
                            // of the count or point branches apply and the loop moves on to the
                            // next line.
                            if (thatXyPair == null && thisXyPair != null)
                            {
                                return false;
                            }

                            if (thatXyPair != null && thisXyPair == null)
                            {
                                return false;
                            }

                            if (thisXyPair != null && thisXyPair.Count != thatXyPair.Count)
                            {
                                return false;
                            }

                            bool passXyPairs = true;
                            // Points are compared pairwise by index, so the same coordinates in a
                            // different order do not match.
                            if (thisXyPair?.Count > 0 && thatXyPair?.Count > 0 &&
                                thisXyPair?.Count == thatXyPair?.Count)
                            {
                                for (int j = 0; j < thisXyPair?.Count; j++)
                                {
                                    // Any nonzero difference fails: lists [(1,2),(3,4)] and
                                    // [(1,2),(3,4.5)] match at j=0, then at j=1 the Y values
                                    // differ by 0.5, passXyPairs becomes false and the method
                                    // returns false.
                                    if (Math.Abs(thisXyPair[j].X - thatXyPair[j].X) > 0 ||
                                        Math.Abs(thisXyPair[j].Y - thatXyPair[j].Y) > 0)
                                    {
                                        passXyPairs = false;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Two empty point lists count as a match for this line.
                                if (thisXyPair?.Count == 0 && thatXyPair?.Count == 0)
                                {
                                    continue;
                                }
                            }

                            if (!passXyPairs)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // Reached only after every line check passes; object.Equals on the boxed values
            // compares them exactly, and for doubles it treats NaN as equal to NaN.
            return Equals(w.Pressure, pressureProperty.Value) &&
                   Equals(w.Absorbance, absorbanceProperty.Value) &&
                   Equals(w.WbtFrequency, wbtFrequencyProperty.Value) &&
                   Equals(w.WideBandSubTestType, subTestTypeProperty.Value) &&
                   Equals(w.ClientAge, clientAgeProperty.Value) &&
                   Equals(w.EarCanalVolumeOrC1, earCanalVolumeOrC1Property.Value);
        }

        /// <summary>
        /// Takes the property from an expression such as x =&gt; x.Pressure, so the names above
        /// come from compiled code rather than string literals.
        /// </summary>
        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<WbtAveragePeak, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone gets its values from this instance
        /// through the copying chooser.
        /// </summary>
        public override ITest Clone()
        {
            return new WbtAveragePeak(this);
        }

        /// <summary>
        /// A reference match returns true at once; otherwise the base state and the factory, which
        /// holds every property created in CtorHelper, must both be equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return
                obj is WbtAveragePeak wbtAveragePeak &&
                base.Equals(obj) && propertyFactory.Equals(wbtAveragePeak.propertyFactory);
        }

        /// <summary>
        /// A null serializer makes this a silent no-op and nothing is written.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            propertyFactory.Serialize(serializer);
            // Name and version are set after the factory has written its properties;
            // CreateValueChooser later reads the "Version" entry back.
            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
        }

        /// <summary>
        /// Only exact version "1.0" gets a deserializing chooser; any other value, including a
        /// missing one that leaves version null, throws.
        /// </summary>
        private static DeserializerValueChooser<WbtAveragePeak> CreateValueChooser(IObjectSource objectSource)
        {
            objectSource.Choose("Version", out string version);

            if (version == VersionValue)
            {
                return new DeserializerValueChooser<WbtAveragePeak>(objectSource);
            }

            // The exception carries the moniker together with the shared newer-data phrase.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        /// <summary>
        /// Combines the same two parts that Equals compares, the base and the factory, so objects
        /// that are equal under Equals get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Each graph line is disposed before the collection is emptied, then the factory and
        /// finally the base are disposed; null entries are skipped.
        /// </summary>
        public override void Dispose()
        {
            if (WideBandGraphLines?.Count > 0)
            {
                foreach (var wbtLine in WideBandGraphLines)
                {
                    wbtLine?.Dispose();
                }
                // Clear runs on the collection held by the property, so any other holder of this
                // collection instance also sees it empty.
                WideBandGraphLines.Clear();
            }
            propertyFactory.Dispose();
            base.Dispose();
        }
    }
    /// <summary>
    /// Its constructor is private, so the only instances are the static fields assigned below.
    /// </summary>
    public sealed class WbAbsGraphLineType : Enumeration<WbAbsGraphLineType>
    {
        public static readonly WbAbsGraphLineType None;
        public static readonly WbAbsGraphLineType Main;
        public static readonly WbAbsGraphLineType WBTAvgLine;
        public static readonly WbAbsGraphLineType WBTFreqLine;
        public static readonly WbAbsGraphLineType WBTCustAvgLine;
        public static readonly WbAbsGraphLineType MainAbsLine;
        public static readonly WbAbsGraphLineType MainDiffLine;
        public static readonly WbAbsGraphLineType PeakLine;
        public static readonly WbAbsGraphLineType AmbientLine;
        public static readonly WbAbsGraphLineType NormMonoLine;
        public static readonly WbAbsGraphLineType NormDualDataLine1;
        public static readonly WbAbsGraphLineType NormDualDataLine2;
        public static readonly WbAbsGraphLineType NormQuadDataLine1;
        public static readonly WbAbsGraphLineType NormQuadDataLine2;
        public static readonly WbAbsGraphLineType NormQuadDataLine3;
        public static readonly WbAbsGraphLineType NormQuadDataLine4;
        /// <summary>
        /// Every field is assigned here before DefaultValue is set, because DefaultValue refers to
        /// None.
        /// </summary>
        static WbAbsGraphLineType()
        {
            None = new WbAbsGraphLineType("None");
            Main = new WbAbsGraphLineType("Main");
            WBTAvgLine = new WbAbsGraphLineType("WBTAvgLine");
            WBTFreqLine = new WbAbsGraphLineType("WBTFreqLine");
            WBTCustAvgLine = new WbAbsGraphLineType("WBTCustAvgLine");
            MainAbsLine = new WbAbsGraphLineType("MainAbsLine");
            MainDiffLine = new WbAbsGraphLineType("MainDiffLine");
            PeakLine = new WbAbsGraphLineType("PeakLine");
            AmbientLine = new WbAbsGraphLineType("AmbientLine");
            NormMonoLine=new WbAbsGraphLineType("NormMonoLine");
            NormDualDataLine1 =new WbAbsGraphLineType("NormDualDataLine1");
            NormDualDataLine2 = new WbAbsGraphLineType("NormDualDataLine2");
            NormQuadDataLine1 = new WbAbsGraphLineType("NormQuadDataLine1");
            NormQuadDataLine2 = new WbAbsGraphLineType("NormQuadDataLine2");
            NormQuadDataLine3 = new WbAbsGraphLineType("NormQuadDataLine3");
            NormQuadDataLine4 = new WbAbsGraphLineType("NormQuadDataLine4");
            // None is the fallback value for this enumeration.
            DefaultValue = None;
        }

        /// <summary>
        /// Passes only a moniker to the base, while WBFrequency also passes a second string.
        /// </summary>
        private WbAbsGraphLineType(string moniker) : base(moniker)
        {
        }
    }

    /// <summary>
    /// No static instances are declared and the constructor is private, so the class is used only
    /// for its integer list.
    /// </summary>
    public sealed class WBFrequency : Enumeration<WBFrequency>
    {
        private WBFrequency(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {
        }
        /// <summary>
        /// A public, non-readonly static list of integers in ascending order; any code can reassign
        /// or change it, and every user shares that one list.
        /// </summary>
        public static List<int> WbFrequencyValues = new List<int>()
        {
            237,
            258,
            280,
            301,
            323,
            345,
            366,
            388,
            409,
            431,
            452,
            474,
            495,
            517,
            538,
            560,
            581,
            603,
            624,
            646,
            668,
            689,
            711,
            732,
            754,
            775,
            797,
            818,
            840,
            861,
            883,
            904,
            926,
            947,
            969,
            991,
            1012,
            1034,
            1055,
            1077,
            1098,
            1120,
            1141,
            1163,
            1184,
            1206,
            1227,
            1249,
            1270,
            1292,
            1314,
            1335,
            1357,
            1378,
            1400,
            1421,
            1443,
            1464,
            1486,
            1507,
            1529,
            1550,
            1572,
            1593,
            1615,
            1637,
            1680,
            1701,
            1723,
            1744,
            1766,
            1787,
            1830,
            1852,
            1873,
            1895,
            1938,
            1960,
            1981,
            2024,
            2046,
            2067,
            2110,
            2132,
            2175,
            2196,
            2239,
            2261,
            2304,
            2326,
            2369,
            2412,
            2433,
            2476,
            2519,
            2541,
            2584,
            2627,
            2649,
            2692,
            2735,
            2778,
            2821,
            2864,
            2907,
            2950,
            2993,
            3036,
            3079,
            3122,
            3165,
            3208,
            3252,
            3295,
            3359,
            3402,
            3445,
            3510,
            3553,
            3596,
            3661,
            3704,
            3768,
            3811,
            3876,
            3941,
            3984,
            4048,
            4113,
            4156,
            4221,
            4285,
            4350,
            4414,
            4479,
            4544,
            4608,
            4673,
            4737,
            4823,
            4888,
            4953,
            5039,
            5103,
            5168,
            5254,
            5319,
            5405,
            5491,
            5556,
            5642,
            5728,
            5814,
            5900,
            5986,
            6072,
            6158,
            6245,
            6331,
            6438,
            6525,
            6611,
            6718,
            6804,
            6912,
            7020,
            7106,
            7214,
            7321,
            7429,
            7537,
            7644,
            7752,
            7881,
            8010
        };
    }

    /// <summary>
    /// Has the same layout as WbAbsGraphLineType: three fixed instances created in the static
    /// constructor, with None as the default.
    /// </summary>
    public  sealed class WbAbsGraphType :Enumeration<WbAbsGraphType>
{
    public static readonly WbAbsGraphType None;
    public static readonly WbAbsGraphType Absorbance;
    public static readonly WbAbsGraphType Reflectance;
    static WbAbsGraphType()
    {
        None=new WbAbsGraphType("None");
        Absorbance = new WbAbsGraphType("Absorbance");
        Reflectance = new WbAbsGraphType("Reflectance");
        DefaultValue = None;

    }

    /// <summary>
    /// Being private, this constructor is called only by the static constructor above.
    /// </summary>
    private WbAbsGraphType(string moniker) : base(moniker)
    {
    }
}
    
}

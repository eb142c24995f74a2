/*
 * Holds one wide band tympanometry test result, with every value kept in a typed property object
 * registered with one shared factory. All three constructors run CtorHelper and differ only in the
 * value chooser they pass. The deserializing constructor checks the version first and clears
 * change flags last. After creating the properties, CtorHelper derives several values: the four
 * per-tone traces from the wide band standard trace collection, an integer frequency list from a
 * comma-separated string, a pressure list from the calculated absorbance entries, and three single
 * user tabs from the tab collection. Serialize leaves these derived values and the peak strings
 * out. IsSameKind compares the result field by field and collections by position, Equals and
 * GetHashCode work over the factory, and Dispose releases the child objects before the factory and
 * then the base.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// This class represents Wide Band <code>Tympanometry</code> test results.
    /// </summary>
    public class WideBandTympanometry : TympanometryWideBandProperties, ICustomSerializableEx, ISerializable
    {
        #region Constructors

        /// <summary>
        /// This constructor creates a <code>WideBandTympanometry</code> with default parameter values.
        /// </summary>
        public WideBandTympanometry()
        {
            // The chooser wraps null instead of a source instance, so every Choose call in
            // CtorHelper gets whatever this chooser yields without an instance to read from. The
            // peak strings and the two lists never use the chooser, so they start the same way
            // whichever constructor runs.
            CtorHelper(new DelegateValueChooser<WideBandTympanometry>(null));
        }

        /// <summary>
        /// This constructor creates a copy of the specified <code>WideBandTympanometry</code>.
        /// </summary>
        /// <param name="other">
        /// The <code>WideBandTympanometry</code> to copy.
        /// </param>
        public WideBandTympanometry(WideBandTympanometry other)
            : base(other)
        {
            // base(other) has already run by the time other is checked here. The chooser then
            // hands each Choose call the matching property of other. Derived values such as the
            // frequency, pressure and per-tone data are rebuilt by CtorHelper rather than taken
            // from other, and the three peak strings start empty again.
            CtorHelper(new DelegateValueChooser<WideBandTympanometry>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Creating new instance of WideBandTympanometry by provided <paramref name="objectSource"/>
        /// </summary>
        /// <param name="objectSource">
        /// Object source representing WideBandTympanometry entity.
        /// </param>
        public WideBandTympanometry(IObjectSource objectSource)
            : base(objectSource)
        {
            // The Version entry is read and checked before any property exists. On a mismatch,
            // CreateValueChooser throws and construction stops before CtorHelper runs.
            var deserializerValueChooser =
                CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));
            CtorHelper(deserializerValueChooser);
            // OnCompletion is called only after CtorHelper has filled the properties and finished
            // all of its derivation steps, so it receives the fully built instance.
            deserializerValueChooser.OnCompletion(this);
            // This runs last so that all assignments made while loading and deriving values leave
            // the loaded entity with its change state reset.
            this.propertyFactory.ResetIsChanged();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// This method is called by all of the constructors to factor out common construction processes.
        /// </summary>
        /// <param name="initialValueChooser">
        /// An <code>IValueChooser</code> that will provide a value based on whether the caller is initializing from
        /// another <code>WideBandTympanometry</code> or buildingfrom the ground up.
        /// </param>
        protected void CtorHelper(IValueChooser<WideBandTympanometry> initialValueChooser)
        {
            // A fresh factory is created on each call, with OnPropertyChangedEvent as its
            // callback. Every CreateProperty call below goes through it, and Equals, GetHashCode,
            // CreateStateSnapshot, Serialize and Dispose all work over this one factory.
            this.propertyFactory = new PropertyFactory<WideBandTympanometry>(OnPropertyChangedEvent);

            // Each CreateProperty call assigns its out field. A field must not be read before its
            // own call, and later steps depend on this order: the per-tone trace loop needs the
            // wide band collection and all four trace properties, and the pressure step needs the
            // calculated absorbance property.
            this.propertyFactory.CreateProperty(TestErrorCodePropertyName,
                out this.testErrorCodeProperty,
                initialValueChooser.Choose(x => x.TestErrorCode));

            this.propertyFactory.CreateProperty(IsCompletePropertyName,
                out this.isCompleteProperty,
                initialValueChooser.Choose(x => x.IsComplete));

            this.propertyFactory.CreateProperty(StartPressurePropertyName,
                out this.startPressureProperty,
                initialValueChooser.Choose(x => x.StartPressure));

            this.propertyFactory.CreateProperty(PressureRangePropertyName,
                out this.pressureRangeProperty,
                initialValueChooser.Choose(x => x.PressureRange));

            this.propertyFactory.CreateProperty(PressureRatePropertyName,
                out this.pressureRateProperty,
                initialValueChooser.Choose(x => x.PressureRate));

            this.propertyFactory.CreateProperty(ClientAgePropertyName,
                out this.clientAgeProperty,
                initialValueChooser.Choose(x => x.ClientAge));

            this.propertyFactory.CreateProperty(WBClientAgePropertyName,
                out this.wbClientAgeProperty,
                initialValueChooser.ChooseSerializable(x => x.WBClientAge));
            // A null age object, whether chosen, copied or missing from the source, is replaced
            // with a new WBClientAge. Code that runs right after construction can therefore read
            // WBClientAge without a null check, although the public setter still accepts null
            // later.
            if (this.wbClientAgeProperty.Value == null)
            {
                this.wbClientAgeProperty.Value = new WBClientAge();
            }

            // Created with an empty list instead of a chosen value. Its real contents come from
            // WbtDeviceFrequencies once that property has been created further down.
            this.propertyFactory.CreateProperty(FrequencyListPropertyName,
                out this.frequencyListProperty,
                new List<int>());

            // Also starts as an empty list. It is only filled from the Pressure values of
            // AsorbanceCalculatedDatas, near the end of this method.
            this.propertyFactory.CreateProperty(PressureListPropertyName,
                out this.pressureListProperty,
                new List<double>());

            // The wide band standard trace collection must exist before the per-tone block below,
            // which reads it through WideBandStandardTympanometries.
            this.propertyFactory.CreateProperty(WBStandardTympanometriesPropertyName,
                out this.wbStandardTympanometries,
                initialValueChooser.ChooseCollection(x => x.WideBandStandardTympanometries));

            this.propertyFactory.CreateProperty(StandardTympanometry226PropertyName,
                out this.standardTympanometry226Property,
                initialValueChooser.ChooseSerializable(x => x.StandardTympanometry226));

            this.propertyFactory.CreateProperty(StandardTympanometry678PropertyName,
                out this.standardTympanometry678Property,
                initialValueChooser.ChooseSerializable(x => x.StandardTympanometry678));

            this.propertyFactory.CreateProperty(StandardTympanometry800PropertyName,
                out this.standardTympanometry800Property,
                initialValueChooser.ChooseSerializable(x => x.StandardTympanometry800));

            this.propertyFactory.CreateProperty(StandardTympanometry1kPropertyName,
                out this.standardTympanometry1kProperty,
                initialValueChooser.ChooseSerializable(x => x.StandardTympanometry1000));

            // Fills each of the four per-tone traces that the chooser left null, using a
            // collection entry with the same probe tone. A trace that was copied or read from the
            // source is never overwritten. A null or empty collection skips the whole step and
            // leaves the empty traces null.
            if (WideBandStandardTympanometries != null && WideBandStandardTympanometries.Count > 0)
            {
                foreach (var wbStdTymp in WideBandStandardTympanometries)
                {
                    // The null test on the property makes the first matching entry win. For
                    // example, entries [A at 226 Hz, B at 226 Hz, C at 1000 Hz] fill the 226 Hz
                    // trace from A only and the 1000 Hz trace from C, and B is ignored.
                    if (Equals(wbStdTymp.ProbeTone, ProbeTone.Hz226) && standardTympanometry226Property.Value == null)
                    {
                        // The trace is assigned to the property value directly rather than through
                        // StandardTympanometry226, so the setter's IsWideBandTympanometry flag is
                        // not set on it. The Y axis limits are fixed literals here and are not
                        // copied from the source entry.
                        this.standardTympanometry226Property.Value = new DiagnosticTympanometry()
                        {
                            CreationDate = wbStdTymp.CreationDate,
                            Ear = wbStdTymp.Ear,
                            ProbeTone = wbStdTymp.ProbeTone,
                            EarCanalVolumeOrC1 = wbStdTymp.EarCanalVolumeOrC1,
                            StartPressure = wbStdTymp.StartPressure,
                            InstrumentDescription = wbStdTymp.InstrumentDescription,
                            InstrumentSerialNumber = wbStdTymp.InstrumentSerialNumber,
                            OriginatingDevice = wbStdTymp.OriginatingDevice,
                            ProbeSerialNumber = wbStdTymp.ProbeSerialNumber,
                            ExaminerName = wbStdTymp.ExaminerName,
                            Reliability = wbStdTymp.Reliability,
                            InstrumentCalibrationDate = wbStdTymp.InstrumentCalibrationDate,
                            GradientStatus = wbStdTymp.GradientStatus,
                            AdmittanceStatus = wbStdTymp.AdmittanceStatus,
                            BaselineStatus = wbStdTymp.BaselineStatus,
                            OrigBaselineStatus = wbStdTymp.OrigBaselineStatus,
                            YAxisMinimum = -0.5,
                            YAxisMaximum = 1.5,
                            BaselineConfiguration = wbStdTymp.BaselineConfiguration
                        };
                        // Each source line is passed to the DiagnosticLine constructor and the
                        // result is appended, so the derived trace keeps the source's line order
                        // and line count.
                        foreach (var line in wbStdTymp.Lines)
                        {
                            var newLine = new DiagnosticLine(line);
                            this.standardTympanometry226Property.Value.Add(newLine);
                        }
                    }

                    // Follows the same rule as the 226 Hz block: the 678 Hz trace is filled only
                    // when nothing was chosen for it, from the first entry whose ProbeTone equals
                    // Hz678.
                    if (Equals(wbStdTymp.ProbeTone, ProbeTone.Hz678) && standardTympanometry678Property.Value == null)
                    {
                        this.standardTympanometry678Property.Value = new DiagnosticTympanometry()
                        {
                            CreationDate = wbStdTymp.CreationDate,
                            Ear = wbStdTymp.Ear,
                            ProbeTone = wbStdTymp.ProbeTone,
                            EarCanalVolumeOrC1 = wbStdTymp.EarCanalVolumeOrC1,
                            StartPressure = wbStdTymp.StartPressure,
                            InstrumentDescription = wbStdTymp.InstrumentDescription,
                            InstrumentSerialNumber = wbStdTymp.InstrumentSerialNumber,
                            OriginatingDevice = wbStdTymp.OriginatingDevice,
                            ProbeSerialNumber = wbStdTymp.ProbeSerialNumber,
                            ExaminerName = wbStdTymp.ExaminerName,
                            Reliability = wbStdTymp.Reliability,
                            InstrumentCalibrationDate = wbStdTymp.InstrumentCalibrationDate,
                            GradientStatus = wbStdTymp.GradientStatus,
                            AdmittanceStatus = wbStdTymp.AdmittanceStatus,
                            BaselineStatus = wbStdTymp.BaselineStatus,
                            OrigBaselineStatus = wbStdTymp.OrigBaselineStatus,
                            YAxisMinimum = -0.5,
                            YAxisMaximum = 1.5,
                            BaselineConfiguration = wbStdTymp.BaselineConfiguration
                        };
                        foreach (var line in wbStdTymp.Lines)
                        {
                            var newLine = new DiagnosticLine(line);
                            this.standardTympanometry678Property.Value.Add(newLine);
                        }
                    }

                    // Each block tests a different ProbeTone value, so one entry can fill at most
                    // one trace. An entry whose tone matches none of the four is skipped.
                    if (Equals(wbStdTymp.ProbeTone, ProbeTone.Hz800) && standardTympanometry800Property.Value == null)
                    {
                        this.standardTympanometry800Property.Value = new DiagnosticTympanometry()
                        {
                            CreationDate = wbStdTymp.CreationDate,
                            Ear = wbStdTymp.Ear,
                            ProbeTone = wbStdTymp.ProbeTone,
                            EarCanalVolumeOrC1 = wbStdTymp.EarCanalVolumeOrC1,
                            StartPressure = wbStdTymp.StartPressure,
                            InstrumentDescription = wbStdTymp.InstrumentDescription,
                            InstrumentSerialNumber = wbStdTymp.InstrumentSerialNumber,
                            OriginatingDevice = wbStdTymp.OriginatingDevice,
                            ProbeSerialNumber = wbStdTymp.ProbeSerialNumber,
                            ExaminerName = wbStdTymp.ExaminerName,
                            Reliability = wbStdTymp.Reliability,
                            InstrumentCalibrationDate = wbStdTymp.InstrumentCalibrationDate,
                            GradientStatus = wbStdTymp.GradientStatus,
                            AdmittanceStatus = wbStdTymp.AdmittanceStatus,
                            BaselineStatus = wbStdTymp.BaselineStatus,
                            OrigBaselineStatus = wbStdTymp.OrigBaselineStatus,
                            YAxisMinimum = -0.5,
                            YAxisMaximum = 1.5,
                            BaselineConfiguration = wbStdTymp.BaselineConfiguration
                        };
                        foreach (var line in wbStdTymp.Lines)
                        {
                            var newLine = new DiagnosticLine(line);
                            this.standardTympanometry800Property.Value.Add(newLine);
                        }
                    }

                    // If there is no 1000 Hz entry and nothing was chosen, this trace stays null.
                    // IsSameKind and Dispose both allow for a null trace value.
                    if (Equals(wbStdTymp.ProbeTone, ProbeTone.Hz1000) && standardTympanometry1kProperty.Value == null)
                    {
                        this.standardTympanometry1kProperty.Value = new DiagnosticTympanometry()
                        {
                            CreationDate = wbStdTymp.CreationDate,
                            Ear = wbStdTymp.Ear,
                            ProbeTone = wbStdTymp.ProbeTone,
                            EarCanalVolumeOrC1 = wbStdTymp.EarCanalVolumeOrC1,
                            StartPressure = wbStdTymp.StartPressure,
                            InstrumentDescription = wbStdTymp.InstrumentDescription,
                            InstrumentSerialNumber = wbStdTymp.InstrumentSerialNumber,
                            OriginatingDevice = wbStdTymp.OriginatingDevice,
                            ProbeSerialNumber = wbStdTymp.ProbeSerialNumber,
                            ExaminerName = wbStdTymp.ExaminerName,
                            Reliability = wbStdTymp.Reliability,
                            InstrumentCalibrationDate = wbStdTymp.InstrumentCalibrationDate,
                            GradientStatus = wbStdTymp.GradientStatus,
                            AdmittanceStatus = wbStdTymp.AdmittanceStatus,
                            BaselineStatus = wbStdTymp.BaselineStatus,
                            OrigBaselineStatus = wbStdTymp.OrigBaselineStatus,
                            YAxisMinimum = -0.5,
                            YAxisMaximum = 1.5,
                            BaselineConfiguration = wbStdTymp.BaselineConfiguration
                        };
                        foreach (var line in wbStdTymp.Lines)
                        {
                            var newLine = new DiagnosticLine(line);
                            this.standardTympanometry1kProperty.Value.Add(newLine);
                        }
                    }
                }
            }

            // The peak and custom-average objects take their values from the chooser. IsSameKind
            // compares them through their own IsSameKind, and Dispose releases them.
            this.propertyFactory.CreateProperty(WbtAveragePeakPropertyName,
                out this.wbtAveragePeakProperty,
                initialValueChooser.ChooseSerializable(x => x.WbtAveragePeak));

            this.propertyFactory.CreateProperty(CustomFreqAvgPropertyName,
                out this.customFreqAvgProperty,
                initialValueChooser.ChooseSerializable(x => x.WBCustomFreqAvg));

            // All three peak strings start as empty strings: they take no value from the chooser,
            // and Serialize skips them. Neither a copy nor a reload carries their contents.
            this.propertyFactory.CreateProperty(WbtTabPeaksPropertyName,
                out this.wbtTabPeaksProperty,
                string.Empty);

            this.propertyFactory.CreateProperty(AbsTabAbsPeaksPropertyName,
                out this.absTabAbsPeaksProperty,
                string.Empty);

            this.propertyFactory.CreateProperty(AbsTabReflPeaksPropertyName,
                out this.absTabReflPeaksProperty,
                string.Empty);

            this.propertyFactory.CreateProperty(WbtDeviceFrequenciesPropertyName,
                out this.wbtDeviceFrequenciesProperty,
                initialValueChooser.Choose(x => x.WbtDeviceFrequencies));
            // The string is split on commas into integers. For example, "226,1000" gives [226,
            // 1000], and a null or empty string gives an empty list. The list property is assigned
            // directly, so the private setter's equality test is not involved during construction.
            this.frequencyListProperty.Value = !string.IsNullOrEmpty(this.wbtDeviceFrequenciesProperty.Value)
                ? ConvertFrequencies(this.wbtDeviceFrequenciesProperty.Value)
                : new List<int>();
            // Reset to empty here. It is replaced below only when calculated absorbance entries
            // exist.
            this.pressureListProperty.Value = new List<double>();
            this.propertyFactory.CreateProperty(AbsTabDataPropertyName,
                out this.absTabDataProperty,
                initialValueChooser.ChooseSerializable(x => x.WBAbsData));

            this.propertyFactory.CreateProperty(AsorbanceMeasuredDatasPropertyName,
                out this.asorbanceMeasuredDatasProperty,
                initialValueChooser.ChooseCollection(x => x.AsorbanceMeasuredDatas));

            this.propertyFactory.CreateProperty(AsorbanceCalculatedDatasPropertyName,
                out this.asorbanceCalculatedDatasProperty,
                initialValueChooser.ChooseCollection(x => x.AsorbanceCalculatedDatas));

            this.propertyFactory.CreateProperty(UserTab1PropertyName,
                out this.userTab1Property,
                initialValueChooser.ChooseSerializable(x => x.WBUserTab1));

            this.propertyFactory.CreateProperty(UserTab2PropertyName,
                out this.userTab2Property,
                initialValueChooser.ChooseSerializable(x => x.WBUserTab2));

            this.propertyFactory.CreateProperty(UserTab3PropertyName,
                out this.userTab3Property,
                initialValueChooser.ChooseSerializable(x => x.WBUserTab3));

            this.propertyFactory.CreateProperty(WBUserTabsPropertyName,
                out this.wbUserTabsProperty,
                initialValueChooser.ChooseCollection(x => x.WBUserTabs));

            // Serialize writes the tab collection but skips the three single tabs. When those tabs
            // are null after loading or copying, this loop refills them from the collection. A
            // null or empty collection leaves them as they are.
            if (this.wbUserTabsProperty.Value != null && this.wbUserTabsProperty.Value.Count > 0)
            {
                for (int i = 0; i < this.wbUserTabsProperty.Value.Count; i++)
                {
                    // The index checks map collection positions 0, 1 and 2 to the three single
                    // tabs, and entries from position 3 on are visited but unused. Example: with
                    // four tabs and WBUserTab2 already set, tabs 1 and 3 are cloned from positions
                    // 0 and 2.
                    if (i == 0 && WBUserTab1 == null)
                    {
                        // The clone is cast with as, so a Clone result of some other type gives
                        // null and leaves the slot empty. Assigning through WBUserTab1 writes to
                        // the same property object the factory holds.
                        WBUserTab1 = this.wbUserTabsProperty.Value[i].Clone() as WBUserTab;
                    }

                    if (i == 1 && WBUserTab2 == null)
                    {
                        WBUserTab2 = this.wbUserTabsProperty.Value[i].Clone() as WBUserTab;

                    }

                    if (i == 2 && WBUserTab3 == null)
                    {
                        WBUserTab3 = this.wbUserTabsProperty.Value[i].Clone() as WBUserTab;
                    }
                }
            }

            this.propertyFactory.CreateProperty(NormDatasPropertyName,
    out this.normDatasProperty,
    initialValueChooser.ChooseCollection(x => x.NormDatas));

            // Takes one pressure per calculated absorbance entry, in collection order and keeping
            // duplicates. For example, entries with pressures -200, 0 and 200 give [-200, 0, 200].
            // With no entries, the empty list set above stays.
            var tempCollection = new ObservableCollection<double>();
            if (AsorbanceCalculatedDatas != null && AsorbanceCalculatedDatas.Count > 0)
            {
                foreach (var item in AsorbanceCalculatedDatas)
                {
                    tempCollection.Add(item.Pressure);
                }

                // Assigned through PressureList, so after this the pressure property holds this
                // ObservableCollection rather than a List.
                PressureList = tempCollection;
            }

            this.propertyFactory.CreateProperty(SelectedStandardTympProbeTonePropertyName,
                out this.selectedStandardTympProbeToneProperty,
                initialValueChooser.Choose(x => x.SelectedStandardTympProbeTone));

            this.propertyFactory.CreateProperty(DisplayPeaksPropertyName,
                out this.displayPeaksProperty,
                initialValueChooser.Choose(x => x.DisplayPeaks));

            // Subscribes the handler that Dispose removes again as its first step. Any later
            // construction path must keep these two in step.
            MyPropertyChanged += OnMyPropertyChanged;
        }

        /// <summary>
        /// Only the resource phrase is passed to string.Format, with no arguments, so the text
        /// comes back as stored apart from brace handling.
        /// </summary>
        public override string TestDescription => string.Format(Resources.WideBandTestDescriptionPhrase);


        /// <summary>
        /// Has <code>DomainEntity</code> been populated with meaningful test data?
        /// </summary>
        public override bool IsEmpty => false;

        /// <summary>
        /// Gets or sets TestErrorCode code
        /// </summary>
        public TestErrorCode TestErrorCode
        {
            // Each public property here reads and writes only the Value of its factory property.
            // Every change therefore passes through the property object created in CtorHelper.
            get { return testErrorCodeProperty.Value; }
            set { testErrorCodeProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the status of the test during and after the acquisition of data.
        /// </summary>
        public bool IsComplete
        {
            get { return isCompleteProperty.Value; }
            set { isCompleteProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the initial external device pressure setting.
        /// </summary>
        public Pressure StartPressure
        {
            get { return startPressureProperty.Value; }
            set { startPressureProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the device pressure capability span.
        /// </summary>
        public PressureRange PressureRange
        {
            get { return pressureRangeProperty.Value; }
            set { pressureRangeProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the rate that pressure is changed when external device is set to 'active' mode.
        /// </summary>
        public PressureRate PressureRate
        {
            get { return pressureRateProperty.Value; }
            set { pressureRateProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the nearest age group to the patient subject as adult or child.
        /// </summary>
        public SuiteClientAge ClientAge
        {
            get { return clientAgeProperty.Value; }
            set { clientAgeProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the nearest age group to the patient subject as adult or child.
        /// </summary>
        public WBClientAge WBClientAge
        {
            // CtorHelper replaces a null here with a new instance, but this setter accepts null
            // afterwards.
            get { return wbClientAgeProperty.Value; }
            set { wbClientAgeProperty.Value = value; }
        }

        /// <summary>
        /// Wide band standard tympanometries.
        /// </summary>
        public ObservableCollection<WideBandStandardTympanometry> WideBandStandardTympanometries
        {
            // The four per-tone traces are derived from this collection only during construction.
            // Assigning a new collection later does not rebuild them.
            get { return wbStandardTympanometries.Value; }
            set { wbStandardTympanometries.Value = value; }
        }

        /// <summary>
        /// Gets or sets the Standard Tympanometry Measure - 226 Hz
        /// </summary>
        public DiagnosticTympanometry StandardTympanometry226
        {
            get { return standardTympanometry226Property.Value; }
            set
            {
                // The flag is set on the assigned object itself. Assigning null therefore throws
                // NullReferenceException at the next line, after the null has already been stored.
                standardTympanometry226Property.Value = value;
                standardTympanometry226Property.Value.IsWideBandTympanometry = true;
            }
        }

        /// <summary>
        /// Gets or sets the Standard Tympanometry Measure - 678 Hz
        /// </summary>
        public DiagnosticTympanometry StandardTympanometry678
        {
            get { return standardTympanometry678Property.Value; }
            set
            {
                // Uses the same flagging as the 226 Hz setter. A trace assigned here is marked as
                // part of a wide band result, unlike a trace derived in CtorHelper.
                standardTympanometry678Property.Value = value;
                standardTympanometry678Property.Value.IsWideBandTympanometry = true;
            }
        }

        /// <summary>
        /// Gets or sets the Standard Tympanometry Measure - 800 Hz
        /// </summary>
        public DiagnosticTympanometry StandardTympanometry800
        {
            get { return standardTympanometry800Property.Value; }
            set
            {
                standardTympanometry800Property.Value = value;
                standardTympanometry800Property.Value.IsWideBandTympanometry = true;
            }
        }

        /// <summary>
        /// Gets or sets the Standard Tympanometry Measure - 1000 Hz
        /// </summary>
        public DiagnosticTympanometry StandardTympanometry1000
        {
            get { return standardTympanometry1kProperty.Value; }
            set
            {
                standardTympanometry1kProperty.Value = value;
                standardTympanometry1kProperty.Value.IsWideBandTympanometry = true;
            }
        }

        /// <summary>
        /// Where we determine avaerage peaks.
        /// </summary>
        public WbtAveragePeak WbtAveragePeak
        {
            get { return wbtAveragePeakProperty.Value; }
            set
            {
                wbtAveragePeakProperty.Value = value;
            }
        }

        /// <summary>
        /// Where we determine average between a set of fequencies.
        /// </summary>
        public WBCustomFreqAvg WBCustomFreqAvg
        {
            get { return customFreqAvgProperty.Value; }
            set
            {
                customFreqAvgProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets wbt tab peaks
        /// </summary>
        public string WbtTabPeaks
        {
            get { return wbtTabPeaksProperty.Value; }
            set { wbtTabPeaksProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets abs tab abs peaks
        /// </summary>
        public string AbsTabAbsPeaks
        {
            get { return absTabAbsPeaksProperty.Value; }
            set { absTabAbsPeaksProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets abs tab refl peaks
        /// </summary>
        public string AbsTabReflPeaks
        {
            get { return absTabReflPeaksProperty.Value; }
            set { absTabReflPeaksProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets device frequencies
        /// </summary>
        public string WbtDeviceFrequencies
        {
            get { return this.wbtDeviceFrequenciesProperty.Value; }
            private set
            {
                // The list is rebuilt only when the string actually changes. Setting the same
                // value again leaves FrequencyList and its property untouched.
                if (!Equals(wbtDeviceFrequenciesProperty.Value, value))
                {
                    wbtDeviceFrequenciesProperty.Value = value;
                    if (!string.IsNullOrEmpty(this.wbtDeviceFrequenciesProperty.Value))
                    {
                        // The list is recomputed from the stored string. For example,
                        // "500,1000,2000" gives [500, 1000, 2000]. A malformed token throws from
                        // ConvertFrequencies after the string has already been stored.
                        this.frequencyListProperty.Value = ConvertFrequencies(this.wbtDeviceFrequenciesProperty.Value);
                    }
                    else if (this.frequencyListProperty.Value.ToList().Count > 0)
                    {
                        // When the string becomes null or empty, the list is replaced with a new
                        // empty list only if the current one has items. An already empty list is
                        // left as it is.
                        this.frequencyListProperty.Value = new List<int>();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets frequency list
        /// </summary>
        public IEnumerable<int> FrequencyList
        {
            // Setting the list directly does not change WbtDeviceFrequencies, so the two can
            // differ until the string is set again.
            get { return frequencyListProperty.Value; }
            set { frequencyListProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets pressure list
        /// </summary>
        public IEnumerable<double> PressureList
        {
            // Setting this does not change AsorbanceCalculatedDatas. The pressures are only
            // derived from that collection inside CtorHelper.
            get { return pressureListProperty.Value; }
            set { pressureListProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets abs tab data
        /// </summary>
        public WBAbsData WBAbsData
        {
            get { return absTabDataProperty.Value; }
            set { absTabDataProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets asorbance measured datas
        /// </summary>
        public ObservableCollection<WBAsorbanceData> AsorbanceMeasuredDatas
        {
            get { return asorbanceMeasuredDatasProperty.Value; }
            set { asorbanceMeasuredDatasProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets asorbance calculated datas
        /// </summary>
        public ObservableCollection<WBAsorbanceData> AsorbanceCalculatedDatas
        {
            get { return asorbanceCalculatedDatasProperty.Value; }
            set { asorbanceCalculatedDatasProperty.Value = value; }
        }

        #region WBUserTab

        /// <summary>
        /// Gets or sets wb user tabs
        /// </summary>
        public ObservableCollection<WBUserTab> WBUserTabs
        {
            get { return wbUserTabsProperty.Value; }
            set { wbUserTabsProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets UserTab1
        /// </summary>
        public WBUserTab WBUserTab1
        {
            // Serialize leaves this tab out. When loading leaves it null, CtorHelper fills it with
            // a clone of position 0 of WBUserTabs.
            get { return userTab1Property.Value; }
            set { userTab1Property.Value = value; }
        }

        /// <summary>
        /// Gets or sets UserTab2
        /// </summary>
        public WBUserTab WBUserTab2
        {
            get { return userTab2Property.Value; }
            set { userTab2Property.Value = value; }
        }

        /// <summary>
        /// Gets or sets UserTab3
        /// </summary>
        public WBUserTab WBUserTab3
        {
            get { return userTab3Property.Value; }
            set { userTab3Property.Value = value; }
        }

        #endregion WBUserTab

        /// <summary>
        /// Gets or sets norm datas
        /// </summary>
        public ObservableCollection<WBNorm> NormDatas
        {
            get { return normDatasProperty.Value; }
            set { normDatasProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the selected probe tone from standard traces
        /// </summary>
        public int SelectedStandardTympProbeTone
        {
            get { return this.selectedStandardTympProbeToneProperty.Value; }
            set { this.selectedStandardTympProbeToneProperty.Value = value; }
        }


        public bool DisplayPeaks
        {
            get { return this.displayPeaksProperty.Value; }
            set { this.displayPeaksProperty.Value = value; }
        }

        /// <summary>
        /// get the property name for a given property expression.
        /// </summary>
        /// <param name="propertyExpression">
        /// the expression expressing the property whose name we want.
        /// </param>
        private static string GetPropertyName(Expression<Func<WideBandTympanometry, object>> propertyExpression)
        {
            // Used only by the static name fields. Because the name is taken from an expression
            // rather than a literal, renaming a property carries into its name string.
            return TypeUtil.GetPropertyName<WideBandTympanometry>(propertyExpression);
        }

        #region IKind Members

        /// <summary>
        /// Returns false at the first mismatch. The order runs: type, ear, plain values, per-tone
        /// traces, the wide band collection, the nested objects, the strings, user tabs, norms,
        /// calculated absorbance and then measured absorbance. FrequencyList, PressureList and the
        /// three single tabs are not compared themselves.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            var otherWb = other as WideBandTympanometry;
            if (otherWb == null)
            {
                return false;
            }

            // Each side's ear is taken from the first entry of its wide band collection, if it has
            // one.
            Ear thisChoirSideEar = null;
            Ear otherWbChoirTympSideEar = null;

            if (otherWb.WideBandStandardTympanometries?.Count > 0)
            {
                otherWbChoirTympSideEar = otherWb.WideBandStandardTympanometries[0].Ear;
            }

            if (WideBandStandardTympanometries?.Count > 0)
            {
                thisChoirSideEar = WideBandStandardTympanometries[0].Ear;
            }

            // An ear difference only counts when both sides have a first entry. If either
            // collection is null or empty, this check passes and the collection comparison below
            // decides.
            if (thisChoirSideEar != null && otherWbChoirTympSideEar != null &&
                !Equals(thisChoirSideEar, otherWbChoirTympSideEar))
            {
                return false;
            }

            if (!Equals(DisplayPeaks, otherWb.DisplayPeaks))
            {
                return false;
            }

            // Plain values go through static object.Equals. It treats two nulls as equal and
            // otherwise calls the first value's Equals; bool and int values are boxed for the
            // call.
            if (!Equals(this.TestErrorCode, otherWb.TestErrorCode))
            {
                return false;
            }

            if (!Equals(this.IsComplete, otherWb.IsComplete))
            {
                return false;
            }

            if (!Equals(this.StartPressure, otherWb.StartPressure))
            {
                return false;
            }

            if (!Equals(this.PressureRange, otherWb.PressureRange))
            {
                return false;
            }

            if (!Equals(this.PressureRate, otherWb.PressureRate))
            {
                return false;
            }

            if (!Equals(this.ClientAge, otherWb.ClientAge))
            {
                return false;
            }

            if (!Equals(this.WBClientAge, otherWb.WBClientAge))
            {
                return false;
            }

            // The single-tone trace comparison is called on this instance's value. When this
            // value is null, the other side must be null too. Comparison with a null on the other
            // side is left to DiagnosticTympanometry.
            if (this.StandardTympanometry226 == null ? otherWb.StandardTympanometry226 != null : !this.StandardTympanometry226.IsSameKind(otherWb.StandardTympanometry226))
            {
                return false;
            }

            if (this.StandardTympanometry678 == null ? otherWb.StandardTympanometry678 != null : !this.StandardTympanometry678.IsSameKind(otherWb.StandardTympanometry678))
            {
                return false;
            }

            if (this.StandardTympanometry800 == null ? otherWb.StandardTympanometry800 != null : !this.StandardTympanometry800.IsSameKind(otherWb.StandardTympanometry800))
            {
                return false;
            }

            if (this.StandardTympanometry1000 == null ? otherWb.StandardTympanometry1000 != null : !this.StandardTympanometry1000.IsSameKind(otherWb.StandardTympanometry1000))
            {
                return false;
            }

            // Each side is copied with ToList so both can be indexed. Null on exactly one side
            // fails, as do different counts. For example, a null collection against an empty one
            // returns false, while two empty ones pass with no loop.
            var thisWideBandStandardTymps = this.WideBandStandardTympanometries?.ToList();
            var otherWideBandStandardTymps = otherWb.WideBandStandardTympanometries?.ToList();
            if (thisWideBandStandardTymps == null && otherWideBandStandardTymps != null)
            {
                return false;
            }

            if (thisWideBandStandardTymps != null && otherWideBandStandardTymps == null)
            {
                return false;
            }

            if (thisWideBandStandardTymps != null && otherWideBandStandardTymps != null &&
                thisWideBandStandardTymps.Count != otherWideBandStandardTymps.Count)
            {
                return false;
            }

            if (thisWideBandStandardTymps?.Count == otherWideBandStandardTymps?.Count &&
                thisWideBandStandardTymps?.Count > 0)
            {
                // Entries are compared by position, so order matters. [X, Y] against [Y, X] fails
                // even when both hold the same entries.
                for (int i = 0; i < thisWideBandStandardTymps.Count; i++)
                {
                    if (!thisWideBandStandardTymps[i].IsSameKind(otherWideBandStandardTymps[i]))
                    {
                        return false;
                    }
                }
            }

            // These members are compared through their own IsSameKind, called on this instance's
            // value. When this value is null, the other side must be null too.
            if (this.WbtAveragePeak == null ? otherWb.WbtAveragePeak != null : !this.WbtAveragePeak.IsSameKind(otherWb.WbtAveragePeak))
            {
                return false;
            }

            if (this.WBCustomFreqAvg == null ? otherWb.WBCustomFreqAvg != null : !this.WBCustomFreqAvg.IsSameKind(otherWb.WBCustomFreqAvg))
            {
                return false;
            }

            // object.Equals on two strings compares them ordinally and case-sensitively, so "a"
            // and "A" differ. Two empty strings match.
            if (!Equals(this.WbtTabPeaks, otherWb.WbtTabPeaks))
            {
                return false;
            }

            if (!Equals(this.AbsTabAbsPeaks, otherWb.AbsTabAbsPeaks))
            {
                return false;
            }

            if (!Equals(this.AbsTabReflPeaks, otherWb.AbsTabReflPeaks))
            {
                return false;
            }

            // FrequencyList is not compared itself. When it was derived from this string, equal
            // strings mean equal lists.
            if (!Equals(this.WbtDeviceFrequencies, otherWb.WbtDeviceFrequencies))
            {
                return false;
            }

            if (this.WBAbsData == null ? otherWb.WBAbsData != null : !this.WBAbsData.IsSameKind(otherWb.WBAbsData))
            {
                return false;
            }

            if (!Equals(this.SelectedStandardTympProbeTone, otherWb.SelectedStandardTympProbeTone))
            {
                return false;
            }

            if (!Equals(this.DisplayPeaks, otherWb.DisplayPeaks))
            {
                return false;
            }

            var thisWbUserTabs = this.WBUserTabs?.ToList();
            var otherWbUserTabs = otherWb.WBUserTabs?.ToList();
            if (thisWbUserTabs == null && otherWbUserTabs != null)
            {
                return false;
            }

            if (thisWbUserTabs != null && otherWbUserTabs == null)
            {
                return false;
            }

            if (thisWbUserTabs != null && otherWbUserTabs != null && thisWbUserTabs.Count != otherWbUserTabs.Count)
            {
                return false;
            }

            if (thisWbUserTabs?.Count == otherWbUserTabs?.Count &&
                thisWbUserTabs?.Count > 0)
            {
                for (int i = 0; i < thisWbUserTabs?.Count; i++)
                {
                    if (!thisWbUserTabs[i].IsSameKind(otherWbUserTabs[i]))
                    {
                        return false;
                    }
                }
            }

            // Norm entries are compared with Equals rather than IsSameKind, using the same null,
            // count and position rules as the other collections.
            var thisNormDatas = NormDatas?.ToList();
            var otherNormDatas = otherWb.NormDatas?.ToList();
            if (thisNormDatas == null && otherNormDatas != null)
            {
                return false;
            }

            if (thisNormDatas != null && otherNormDatas == null)
            {
                return false;
            }

            if (thisNormDatas != null && otherNormDatas != null && thisNormDatas.Count != otherNormDatas.Count)
            {
                return false;
            }

            if (thisNormDatas?.Count == otherNormDatas?.Count &&
                thisNormDatas?.Count > 0)
            {
                for (int i = 0; i < thisNormDatas?.Count; i++)
                {
                    if (!thisNormDatas[i].Equals(otherNormDatas[i]))
                    {
                        return false;
                    }
                }
            }

            var thisAsorbanceCalculatedDatas = this.AsorbanceCalculatedDatas?.ToList();
            var otherAsorbanceCalculatedDatas = otherWb.AsorbanceCalculatedDatas?.ToList();
            if (thisAsorbanceCalculatedDatas == null && otherAsorbanceCalculatedDatas != null)
            {
                return false;
            }

            if (thisAsorbanceCalculatedDatas != null && otherAsorbanceCalculatedDatas == null)
            {
                return false;
            }

            if (thisAsorbanceCalculatedDatas != null && otherAsorbanceCalculatedDatas != null &&
                thisAsorbanceCalculatedDatas.Count != otherAsorbanceCalculatedDatas.Count)
            {
                return false;
            }

            if (thisAsorbanceCalculatedDatas?.Count == otherAsorbanceCalculatedDatas?.Count &&
                thisAsorbanceCalculatedDatas?.Count > 0)
            {
                for (int i = 0; i < thisAsorbanceCalculatedDatas?.Count; i++)
                {
                    if (!thisAsorbanceCalculatedDatas[i].IsSameKind(otherAsorbanceCalculatedDatas[i]))
                    {
                        return false;
                    }
                }
            }

            var thisAsorbanceMeasuredDatas = this.AsorbanceMeasuredDatas?.ToList();
            var otherAsorbanceMeasuredDatas = otherWb.AsorbanceMeasuredDatas?.ToList();
            if (thisAsorbanceMeasuredDatas == null && otherAsorbanceMeasuredDatas != null)
            {
                return false;
            }

            if (thisAsorbanceMeasuredDatas != null && otherAsorbanceMeasuredDatas == null)
            {
                return false;
            }

            if (thisAsorbanceMeasuredDatas != null && otherAsorbanceMeasuredDatas != null &&
                thisAsorbanceMeasuredDatas.Count != otherAsorbanceMeasuredDatas.Count)
            {
                return false;
            }

            if (thisAsorbanceMeasuredDatas?.Count == otherAsorbanceMeasuredDatas?.Count &&
                thisAsorbanceMeasuredDatas?.Count > 0)
            {
                for (int i = 0; i < thisAsorbanceMeasuredDatas?.Count; i++)
                {
                    if (!thisAsorbanceMeasuredDatas[i].IsSameKind(otherAsorbanceMeasuredDatas[i]))
                    {
                        return false;
                    }
                }
            }

            // Reached only when every check above has passed.
            return true;
        }

        #endregion IKind Members

        #region ICloneable Members

        public override ITest Clone()
        {
            // Goes through the copy constructor. The clone gets rebuilt derived values and empty
            // peak strings rather than this instance's peak strings.
            return new WideBandTympanometry(this);
        }

        #endregion ICloneable Members

        #region Object Method Overrides

        /// <summary>
        /// Is <code>obj</code> equal to this <code>Tympanometry</code>?
        /// </summary>
        /// <param name="obj">
        /// The object we're testing against.
        /// </param>
        public override bool Equals(object obj)
        {
            // obj is typed as object, so this is a reference comparison: the same instance is
            // always equal to itself.
            if (this == obj)
            {
                return true;
            }

            var other = obj as WideBandTympanometry;
            // Both the base state and the factory must match. The factory comparison covers all
            // properties registered in CtorHelper, including derived ones, so two instances with
            // the same loaded values compare equal.
            return other != null &&
                   base.Equals(obj) &&
                   propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Returns a user-readable string representing this instance.
        /// </summary>
        /// <returns>
        /// A user-readable string representing this instance.
        /// </returns>
        public override string ToString()
        {
            var type = typeof(WideBandTympanometry);
            return string.Format("{0}: Entity Id = {1}", type.Name, this.EntityId);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a dictionary.
        /// </returns>
        public override int GetHashCode()
        {
            // Combines the same two parts that Equals checks, so instances that are equal produce
            // the same hash code.
            return ObjectUtil.CalculateHashCode(
                base.GetHashCode(),
                this.propertyFactory);
        }

        public override string CreateStateSnapshot()
        {
            // Calls base.ToString rather than the override above, so the snapshot starts with the
            // base class text and not the Entity Id line. A null factory adds an empty part after
            // the comma.
            return $"{base.ToString()}, {this.propertyFactory?.ToString()}";
        }

        #endregion Object Method Overrides

        #region Private Methods

        /// <summary>
        /// This handler is subscribed in CtorHelper and removed in Dispose. It takes no action when
        /// a property changes.
        /// </summary>
        private void OnMyPropertyChanged(string propertyName)
        {
        }

        /// <summary>
        /// Write this <code>ISerializable</code> instance to the specified <code>XmlSerializer</code>.
        /// </summary>
        /// <param name="serializer">
        /// The <code>XmlSerializer</code> that we want to use to write this <code>ISerializable</code>.
        /// </param>
        public override void Serialize(ISerializer serializer)
        {
            // A null serializer returns without writing anything, including the base part, and
            // throws no exception.
            if (serializer == null)
            {
                return;
            }

            // The base state is written before this class's properties.
            base.Serialize(serializer);
            foreach (var notCast in this.propertyFactory.Properties)
            {
                // Skips the values that are rebuilt or reset on load: the four per-tone traces and
                // the single user tabs (rebuilt from their collections in CtorHelper), the
                // frequency and pressure lists (derived), and the three peak strings (always start
                // empty). Every other registered property is written.
                if (!Equals(notCast.Name, StandardTympanometry226PropertyName) &&
                    !Equals(notCast.Name, StandardTympanometry678PropertyName) &&
                    !Equals(notCast.Name, StandardTympanometry800PropertyName) &&
                    !Equals(notCast.Name, StandardTympanometry1kPropertyName) &&
                    !Equals(notCast.Name, FrequencyListPropertyName) &&
                    !Equals(notCast.Name, PressureListPropertyName) &&
                    !Equals(notCast.Name, WbtTabPeaksPropertyName) &&
                    !Equals(notCast.Name, AbsTabAbsPeaksPropertyName) &&
                    !Equals(notCast.Name, AbsTabReflPeaksPropertyName) &&
                   !Equals(notCast.Name, UserTab1PropertyName) &&
                   !Equals(notCast.Name, UserTab2PropertyName) &&
                   !Equals(notCast.Name, UserTab3PropertyName))
                {
                    notCast.Serialize(serializer);
                }
            }

            // The name and version are set after the properties. CreateValueChooser later requires
            // an exact match with this same version string.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Create a <code>DeserializerValueChooser</code> for the specified <code>IObjectSource</code>.
        /// </summary>
        /// <param name="objectSource">
        /// The <code>IObjectSource</code> for which we will create a <code>DeserializerValueChooser</code>.
        /// </param>
        /// <returns></returns>
        private static DeserializerValueChooser<WideBandTympanometry> CreateValueChooser(IObjectSource objectSource)
        {
            // The version must equal VersionValue exactly. For example, a stored version of "1.1"
            // or "0.9" throws here before any property is read, and only "1.0" goes on to build a
            // chooser.
            objectSource.Choose("Version", out string versionValue);
            if (versionValue == VersionValue)
            {
                return new DeserializerValueChooser<WideBandTympanometry>(objectSource);
            }
            // The exception carries the newer-data phrase together with the Moniker, so it names
            // this entity type.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        /// <summary>
        /// Convert frequies from a comma-delimited string to an enumerable of integers.
        /// </summary>
        /// <param name="frequenciesStrValue">
        /// A CSV of frequencies (no spaces).
        /// </param>
        private List<int> ConvertFrequencies(string frequenciesStrValue)
        {
            // Splits the string on commas and converts each token with Convert.ToInt32, keeping
            // order and duplicates. "226,226" gives [226, 226]. A trailing comma, as in "226,",
            // leaves an empty token, which throws FormatException. A token that is too large for
            // an int throws OverflowException.
            List<int> converted = new List<int>();
            var inTokens = frequenciesStrValue.Split(',').ToList();
            foreach (var converting in inTokens.Select(value => Convert.ToInt32(value)))
            {
                converted.Add(converting);
            }

            return converted;
        }

        /// <summary>
        /// This is the public route to the private setter of WbtDeviceFrequencies, so the equality
        /// test and the list rebuild apply to outside callers too.
        /// </summary>
        public void SetWbtDeviceFrequencies(string value)
        {
            this.WbtDeviceFrequencies = value;
        }

        #endregion Private Methods

        public override void Dispose()
        {
            // The handler is removed before anything is released, so no change raised during
            // disposal reaches it.
            MyPropertyChanged -= OnMyPropertyChanged;

            // The single child objects are released with ?., so any that are null are skipped.
            this.standardTympanometry226Property.Value?.Dispose();
            this.standardTympanometry678Property.Value?.Dispose();
            this.standardTympanometry800Property.Value?.Dispose();
            this.standardTympanometry1kProperty.Value?.Dispose();
            this.wbtAveragePeakProperty.Value?.Dispose();
            this.customFreqAvgProperty.Value?.Dispose();
            this.absTabDataProperty.Value?.Dispose();

            // The entries are disposed first and the collection is cleared afterwards, so the
            // collection no longer holds disposed entries.
            foreach (var measurAbsorbance in this.asorbanceMeasuredDatasProperty.Value)
            {
                measurAbsorbance.Dispose();
            }
            this.asorbanceMeasuredDatasProperty.Value?.Clear();

            foreach (var calcAbsorbance in this.asorbanceCalculatedDatasProperty.Value)
            {
                calcAbsorbance.Dispose();
            }
            this.asorbanceCalculatedDatasProperty.Value?.Clear();

            this.userTab1Property.Value?.Dispose();
            this.userTab2Property.Value?.Dispose();
            this.userTab3Property.Value?.Dispose();

            // Norm entries are disposed one by one, skipping null entries, and then the collection
            // is cleared. A null or empty collection skips this step.
            if (this.normDatasProperty.Value != null && this.normDatasProperty.Value.Count > 0)
            {
                foreach (var item in this.normDatasProperty.Value)
                {
                    item?.Dispose();
                }

                this.normDatasProperty.Value?.Clear();
            }

            // The factory is released after every value read through its properties has been
            // released.
            this.propertyFactory?.Dispose();

            // The base part is released last, after everything this class holds.
            base.Dispose();
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// These names are what CreateProperty registers and what Serialize matches against. Each
        /// is built from an expression, so renaming a property renames its key.
        /// </summary>
        public static readonly string IsCompletePropertyName = GetPropertyName(x => x.IsComplete);
        public static readonly string TestErrorCodePropertyName = GetPropertyName(x => x.TestErrorCode);
        public static readonly string StartPressurePropertyName = GetPropertyName(x => x.StartPressure);
        public static readonly string PressureRangePropertyName = GetPropertyName(x => x.PressureRange);
        public static readonly string PressureRatePropertyName = GetPropertyName(x => x.PressureRate);
        public static readonly string ClientAgePropertyName = GetPropertyName(x => x.ClientAge);
        public static readonly string WBClientAgePropertyName = GetPropertyName(x => x.WBClientAge);

        /// <summary>
        /// The four per-tone trace names appear in Serialize's skip list, so these traces are never
        /// written.
        /// </summary>
        public static readonly string StandardTympanometry226PropertyName = GetPropertyName(x => x.StandardTympanometry226);
        public static readonly string StandardTympanometry678PropertyName = GetPropertyName(x => x.StandardTympanometry678);
        public static readonly string StandardTympanometry800PropertyName = GetPropertyName(x => x.StandardTympanometry800);
        public static readonly string StandardTympanometry1kPropertyName = GetPropertyName(x => x.StandardTympanometry1000);
        public static readonly string WBStandardTympanometriesPropertyName = GetPropertyName(x => x.WideBandStandardTympanometries);

        public static readonly string WBUserTabsPropertyName = GetPropertyName(x => x.WBUserTabs);

        public static readonly string WbtAveragePeakPropertyName = GetPropertyName(x => x.WbtAveragePeak);
        public static readonly string CustomFreqAvgPropertyName = GetPropertyName(x => x.WBCustomFreqAvg);

        /// <summary>
        /// The three peak string names are also skipped by Serialize. Together with their empty
        /// initial values, this means their contents last only for the lifetime of an instance.
        /// </summary>
        public static readonly string WbtTabPeaksPropertyName = GetPropertyName(x => x.WbtTabPeaks);
        public static readonly string AbsTabAbsPeaksPropertyName = GetPropertyName(x => x.AbsTabAbsPeaks);
        public static readonly string AbsTabReflPeaksPropertyName = GetPropertyName(x => x.AbsTabReflPeaks);
        public static readonly string WbtDeviceFrequenciesPropertyName = GetPropertyName(x => x.WbtDeviceFrequencies);
        /// <summary>
        /// The frequency and pressure list names are in the skip list too, because both lists are
        /// derived in CtorHelper.
        /// </summary>
        public static readonly string FrequencyListPropertyName = GetPropertyName(x => x.FrequencyList);
        public static readonly string PressureListPropertyName = GetPropertyName(x => x.PressureList);

        public static readonly string AbsTabDataPropertyName = GetPropertyName(x => x.WBAbsData);
        public static readonly string AsorbanceMeasuredDatasPropertyName = GetPropertyName(x => x.AsorbanceMeasuredDatas);
        public static readonly string AsorbanceCalculatedDatasPropertyName = GetPropertyName(x => x.AsorbanceCalculatedDatas);

        /// <summary>
        /// These three tab names are registered in CtorHelper and skipped by Serialize. The tabs
        /// are refilled from WBUserTabs when they are null.
        /// </summary>
        public static readonly string UserTab1PropertyName = GetPropertyName(x => x.WBUserTab1);
        public static readonly string UserTab2PropertyName = GetPropertyName(x => x.WBUserTab2);
        public static readonly string UserTab3PropertyName = GetPropertyName(x => x.WBUserTab3);

        public static readonly string NormDatasPropertyName = GetPropertyName(x => x.NormDatas);

        public static readonly string SelectedStandardTympProbeTonePropertyName = GetPropertyName(x => x.SelectedStandardTympProbeTone);

        public static readonly string DisplayPeaksPropertyName = GetPropertyName(x => x.DisplayPeaks);

        /// <summary>
        /// Default value of Version attribute written into serialized DTO
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// This is the name of the XmlTag for this ISerializable in serialized output.
        /// </summary>
        public new const string Moniker = "WideBandTympanometry";

        /// <summary>
        /// this PropertyFactory creates and verifies all very typesafe observable properties for this WideBandTympanometry class.
        /// </summary>
        private PropertyFactory<WideBandTympanometry> propertyFactory;

        /// <summary>
        /// this IModelProperty of type TestErrorCode is a TestErrorCode code for this WideBandTympanometry.
        /// </summary>
        private Property<TestErrorCode> testErrorCodeProperty;

        /// <summary>
        /// A test property for determining completeness of device test capture success.
        /// </summary>
        private Property<bool> isCompleteProperty;

        /// <summary>
        /// The external device inital pressure setpoint.
        /// </summary>
        private Property<Pressure> startPressureProperty;

        /// <summary>
        /// This IModelProperty of type PressureRange specifies the maximum pressure difference between StartPressure and EndPressure.
        /// </summary>
        private Property<PressureRange> pressureRangeProperty;

        /// <summary>
        /// This IModelProperty of type PressureRate specifies the rate that pressure is changed when external device is set to 'active' mode.
        /// </summary>
        private Property<PressureRate> pressureRateProperty;

        /// <summary>
        /// This IModelProperty of type ClientAge is a Age code for this Tympanometry.
        /// </summary>
        private Property<SuiteClientAge> clientAgeProperty;

        /// <summary>
        /// This IModelProperty of type WBClientAge is a WBClientAge code for this WB Tymp.
        /// </summary>
        private Property<WBClientAge> wbClientAgeProperty;

        /// <summary>
        /// This property user tab's 226 hz standard tympanometry
        /// </summary>
        private Property<DiagnosticTympanometry> standardTympanometry226Property;

        /// <summary>
        /// This property user tab's 678 hz standard tympanometry
        /// </summary>
        private Property<DiagnosticTympanometry> standardTympanometry678Property;

        /// <summary>
        /// This property user tab's 800 hz standard tympanometry
        /// </summary>
        private Property<DiagnosticTympanometry> standardTympanometry800Property;

        /// <summary>
        /// This property user tab's 1k hz standard tympanometry
        /// </summary>
        private Property<DiagnosticTympanometry> standardTympanometry1kProperty;

        /// <summary>
        /// This property wide band standard tympanometries
        /// </summary>
        private Property<ObservableCollection<WideBandStandardTympanometry>> wbStandardTympanometries;

        /// <summary>
        /// This property wide band user tab profile
        /// </summary>
        private Property<ObservableCollection<WBUserTab>> wbUserTabsProperty;

        /// <summary>
        /// Where we determine peaks.
        /// </summary>
        private Property<WbtAveragePeak> wbtAveragePeakProperty;

        /// <summary>
        /// Where we determine average between frequancies.
        /// </summary>
        private Property<WBCustomFreqAvg> customFreqAvgProperty;


        /// <summary>
        /// This property peaks tab peaks
        /// </summary>
        private Property<String> wbtTabPeaksProperty;

        /// <summary>
        /// This property abs tab abs peaks
        /// </summary>
        private Property<string> absTabAbsPeaksProperty;

        /// <summary>
        /// This property abs tab refl peaks
        /// </summary>
        private Property<string> absTabReflPeaksProperty;

        /// <summary>
        /// This property wbt device frequencies
        /// </summary>
        private Property<string> wbtDeviceFrequenciesProperty;

        /// <summary>
        /// This property abs tab data
        /// </summary>
        private Property<WBAbsData> absTabDataProperty;

        /// <summary>
        /// This property asorbance measured datas
        /// </summary>
        private Property<ObservableCollection<WBAsorbanceData>> asorbanceMeasuredDatasProperty;

        /// <summary>
        /// This property asorbance calculated datas
        /// </summary>
        private Property<ObservableCollection<WBAsorbanceData>> asorbanceCalculatedDatasProperty;

        /// <summary>
        /// This property UserTab1
        /// </summary>
        private Property<WBUserTab> userTab1Property;

        /// <summary>
        /// This property UserTab2
        /// </summary>
        private Property<WBUserTab> userTab2Property;

        /// <summary>
        /// This property UserTab3
        /// </summary>
        private Property<WBUserTab> userTab3Property;

        /// <summary>
        /// Gets or sets norm datas
        /// </summary>
        private Property<ObservableCollection<WBNorm>> normDatasProperty;

        /// <summary>
        /// Selected probe tone property model wide band tymp class
        /// </summary>
        private Property<int> selectedStandardTympProbeToneProperty;

        /// <summary>
        /// displaying peaks property model wide band tymp class
        /// </summary>
        private Property<bool> displayPeaksProperty;

        /// <summary>
        /// frequency list used for calculated Asorbance List
        /// </summary>
        private Property<IEnumerable<int>> frequencyListProperty;

        /// <summary>
        /// pressure list used for calculated Asorbance List
        /// </summary>
        private Property<IEnumerable<double>> pressureListProperty;

        #endregion Fields
    }
}

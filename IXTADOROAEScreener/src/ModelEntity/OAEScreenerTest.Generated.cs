namespace ValbeLia.IxtadorOAEScreener.ModelEntity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.ModelProperties;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorOAEScreener.Model;

    /// <summary>
    /// Model of OAE Screener Test
    /// </summary>
    public abstract partial class OAEScreenerTest : Test, IOAEScreenerTest
    {
        /// <summary>
        /// Each name is taken from the property expression, so renaming a property updates its key.
        /// These names are the keys the property factory stores and serializes under.
        /// </summary>
        public static readonly string IdPropertyName = GetPropertyName(x => x.Id);

        public static readonly string InstrumentSerialNoPropertyName = GetPropertyName(x => x.InstrumentSerialNo);

        public static readonly string ProbeSerialPropertyName = GetPropertyName(x => x.ProbeSerial);

        public static readonly string TestTypePropertyName = GetPropertyName(x => x.TestType);

        public static readonly string NumberFrequenciesPropertyName = GetPropertyName(x => x.NumberFrequencies);

        public static readonly string ProtocolPropertyName = GetPropertyName(x => x.Protocol);

        public static readonly string EarPropertyName = GetPropertyName(x => x.Ear);

        public static readonly string TAvgPropertyName = GetPropertyName(x => x.TAvg);

        public static readonly string PassSNRPropertyName = GetPropertyName(x => x.PassSNR);

        public static readonly string PassFrequenciesPropertyName = GetPropertyName(x => x.PassFrequencies);

        public static readonly string MinPassValuePropertyName = GetPropertyName(x => x.MinPassValue);

        public static readonly string TestStatusPropertyName = GetPropertyName(x => x.TestStatus);

        public static readonly string IsUnnamedPropertyName = GetPropertyName(x => x.IsUnnamed);

        public static readonly string PatientIdentifier1PropertyName = GetPropertyName(x => x.PatientIdentifier1);

        public static readonly string PatientIdentifier2PropertyName = GetPropertyName(x => x.PatientIdentifier2);

        public static readonly string FrequencyLabelsPropertyName = GetPropertyName(x => x.FrequencyLabels);

        public static readonly string RecordVersionPropertyName = GetPropertyName(x => x.RecordVersion);

        public static readonly string TestDataListPropertyName = GetPropertyName(x => x.TestDataList);

        public static readonly string MarkedPropertyName = GetPropertyName(x => x.Marked);

        public static readonly string ShowNormDataPropertyName = GetPropertyName(x => x.ShowNormData);

        /// <summary>
        /// Version written by Serialize. Records read at any other version skip the 1.0 upgrade in
        /// the deserializing constructor.
        /// </summary>
        protected const string CurrentVersion = "1.1";

        /// <summary>
        /// Records with no stored version are treated as this version and upgraded on load.
        /// </summary>
        protected const string Version10 = "1.0";

        private PropertyFactory<OAEScreenerTest> propertyFactory;

        private Property<uint> idProperty;

        private Property<string> instrumentSerialNoProperty;

        private Property<string> probeSerialProperty;

        private Property<string> testTypeProperty;

        private Property<uint> numberFrequenciesProperty;

        private Property<string> protocolProperty;

        private Property<Ear> earProperty;

        private Property<uint> tAvgProperty;

        private Property<double> passSNRProperty;

        private Property<uint> passFrequenciesProperty;

        private Property<int> minPassValueProperty;

        private Property<TestStatus> testStatusProperty;

        private Property<bool> isUnnamedProperty;

        private Property<string> patientIdentifier1Property;

        private Property<string> patientIdentifier2Property;

        private Property<List<FrequencyLabel>> frequencyLabelsProperty;

        private Property<uint> recordVersionProperty;

        private Property<List<ITestData>> testDataListProperty;

        private Property<bool> markedProperty;

        private Property<bool> showNormDataProperty;

        /// <summary>
        /// With no source test to copy from, every property starts at the chooser's default.
        /// CtorHelper then fills TestType, TestStatus, Ear and TestDataList when they are null.
        /// </summary>
        protected OAEScreenerTest()
        {
            this.CtorHelper(new DelegateValueChooser<IOAEScreenerTest>(null));
        }

        /// <summary>
        /// Property values come from any IOAEScreenerTest through the chooser, and CreationDate is
        /// always copied. Version and the examiner, facility and physician fields are copied only
        /// when the source is a concrete OAEScreenerTest; otherwise they stay at their defaults.
        /// </summary>
        protected OAEScreenerTest(IOAEScreenerTest test)
        {
            this.CtorHelper(new DelegateValueChooser<IOAEScreenerTest>(test));

            this.CreationDate = test.CreationDate;

            var oaeScreenerTest = test as OAEScreenerTest;
            if (oaeScreenerTest == null)
            {
                return;
            }

            this.Version = oaeScreenerTest.Version;
            this.ExaminerName = oaeScreenerTest.ExaminerName;
            this.ExaminerLicense = oaeScreenerTest.ExaminerLicense;
            this.FacilityName = oaeScreenerTest.FacilityName;
            this.PhysicianName = oaeScreenerTest.PhysicianName;
        }

        /// <summary>
        /// Order matters here. The version must be read before the properties, because Serialize
        /// writes it first. The 1.0 upgrade needs Protocol and TestType already loaded by
        /// CtorHelper. UpdateTestType runs last so TestType matches the upgraded Protocol.
        /// </summary>
        protected OAEScreenerTest(IObjectSource objectSource)
            : base(objectSource)
        {
            this.Version = objectSource.ReadVersion();

            // A null or empty stored version is read as 1.0, so such records go through the
            // upgrade.
            if (string.IsNullOrEmpty(this.Version))
            {
                this.Version = OAEScreenerTest.Version10;
            }

            this.CtorHelper(new DeserializerValueChooser<IOAEScreenerTest>(objectSource));

            if (this.Version == OAEScreenerTest.Version10)
            {
                this.UpdateVersionData(this.Version);
            }

            // This runs for every loaded record, so a stored TestType is replaced whenever
            // Protocol matches one of the known protocols.
            this.UpdateTestType();
        }

        /// <summary>
        /// Gets or sets the values of the frequency labels
        /// </summary>
        public IEnumerable<FrequencyLabel> FrequencyLabels
        {
            get
            {
                return this.frequencyLabelsProperty.Value;
            }

            set
            {
                // The sequence is copied into a new List so AddFrequencyLabel can append to it. A
                // null value throws from ToList.
                this.frequencyLabelsProperty.Value = value.ToList();
            }
        }

        /// <summary>
        /// Gets or sets the version number of the record
        /// </summary>
        public uint RecordVersion
        {
            get
            {
                return this.recordVersionProperty.Value;
            }

            set
            {
                this.recordVersionProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the ID of this OAE test
        /// </summary>
        public uint Id
        {
            get
            {
                return this.idProperty.Value;
            }

            set
            {
                this.idProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the DP/TE type 
        /// </summary>
        public string TestType
        {
            get
            {
                return this.testTypeProperty.Value;
            }

            set
            {
                this.testTypeProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of frequencies
        /// </summary>
        public uint NumberFrequencies
        {
            get
            {
                return this.numberFrequenciesProperty.Value;
            }

            set
            {
                this.numberFrequenciesProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the protocol chosen of this oae test
        /// </summary>
        public string Protocol
        {
            get
            {
                return this.protocolProperty.Value;
            }

            set
            {
                this.protocolProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets which ear was tested
        /// </summary>
        public Ear Ear
        {
            get
            {
                return this.earProperty.Value;
            }

            set
            {
                this.earProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of averages requested
        /// </summary>
        public uint TAvg
        {
            get
            {
                return this.tAvgProperty.Value;
            }

            set
            {
                this.tAvgProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the Signal-to-noise requirements for passing of this Test
        /// </summary>
        public double PassSNR
        {
            get
            {
                return this.passSNRProperty.Value;
            }

            set
            {
                this.passSNRProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the amount of frequencies that need to pass 
        /// for the Test as a whole to be passed
        /// </summary>
        public uint PassFrequencies
        {
            get
            {
                return this.passFrequenciesProperty.Value;
            }

            set
            {
                this.passFrequenciesProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum data point value to pass the test
        /// </summary>
        public int MinPassValue
        {
            get
            {
                return this.minPassValueProperty.Value;
            }

            set
            {
                this.minPassValueProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the status indicating whether this test passed, failed or was refered
        /// </summary>
        public TestStatus TestStatus
        {
            get
            {
                return this.testStatusProperty.Value;
            }

            set
            {
                this.testStatusProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the patient name is not entered
        /// </summary>
        public bool IsUnnamed
        {
            get
            {
                return this.isUnnamedProperty.Value;
            }

            set
            {
                this.isUnnamedProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the patient's first custom identifier
        /// </summary>
        public string PatientIdentifier1
        {
            get
            {
                return this.patientIdentifier1Property.Value;
            }

            set
            {
                this.patientIdentifier1Property.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the patient's second custom identifier
        /// </summary>
        public string PatientIdentifier2
        {
            get
            {
                return this.patientIdentifier2Property.Value;
            }

            set
            {
                this.patientIdentifier2Property.Value = value;
            }
        }

        /// <summary>
        /// Gets the description of this test
        /// </summary>
        public override string TestDescription
        {
            get
            {
                return this.Protocol;
            }
        }
        
        /// <summary>
        /// Gets or sets the serial number of the OAE Instrument
        /// used to perform this scan
        /// </summary>
        public string InstrumentSerialNo
        {
            get
            {
                return this.instrumentSerialNoProperty.Value;
            }

            set
            {
                this.instrumentSerialNoProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the serial number of the Instrument's probe that was used for the test
        /// </summary>
        public string ProbeSerial
        {
            get
            {
                return this.probeSerialProperty.Value;
            }

            set
            {
                this.probeSerialProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets the file version of this OAE test
        /// </summary>
        public string Version { get; protected set; }
        
        /// <summary>
        /// Gets or sets the collection of OAE Test data
        /// </summary>
        public IEnumerable<ITestData> TestDataList
        {
            get
            {
                return this.testDataListProperty.Value;
            }

            set
            {
                // The sequence is copied into a new List so AddTestData can append to it. A null
                // value throws from ToList.
                this.testDataListProperty.Value = value.ToList();
            }
        }

        /// <summary>
        /// Gets the short date this test was created on
        /// </summary>
        public DateTime ShortDate => this.CreationDate.Date;

        /// <summary>
        /// Gets the short date this test was created on in string format
        /// </summary>
        public string ShortDateString => this.CreationDate.ToShortDateString();

        /// <summary>
        /// Adds test data to the current test
        /// </summary>
        /// <param name="data">test data to be added</param>
        public void AddTestData(ITestData data)
        {
            // This appends to the list held by the property instead of assigning a new list
            // through the setter.
            this.testDataListProperty.Value.Add(data);
        }

        /// <summary>
        /// Adds a frequency label
        /// </summary>
        /// <param name="label">frequency label</param>
        public void AddFrequencyLabel(string label)
        {
            this.frequencyLabelsProperty.Value.Add(new FrequencyLabel(label));
        }

        /// <summary>
        /// Gets or sets a value indicating whether the test was marked for printing
        /// </summary>
        public bool Marked
        {
            get
            {
                return this.markedProperty.Value;
            }

            set
            {
                this.markedProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the test was marked to show normative data on printing
        /// </summary>
        public bool ShowNormData
        {
            get
            {
                return this.showNormDataProperty.Value;
            }

            set
            {
                this.showNormDataProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the test type is TE
        /// </summary>
        public bool IsTeType { get; protected set; }

        public override string ToString()
        {
            // When IsUnnamed is set, the identifiers are left out of the text even if they hold
            // values.
            var patientIdentifier = this.IsUnnamed ? "Unnamed" : (this.PatientIdentifier1 + " " + this.PatientIdentifier2);
            return string.Format(
                "{0}\tSN {1}\t{2}\nTest# {3}\t{4} ear\t\t{5}\t{6}\n\n",
                this.CreationDate,
                this.InstrumentSerialNumber,
                patientIdentifier,
                this.Id,
                this.Ear,
                this.Protocol,
                this.TestStatus);
        }

        /// <summary>
        /// Serializes a OAE Test in the given serializer
        /// </summary>
        /// <param name="serializer">The serializer to serialize the OAE Test in</param>
        public override void Serialize(ISerializer serializer)
        {
            this.Serialize(serializer, false);
        }

        /// <summary>
        /// Serializes a OAE Test in the given serializer as batch data
        /// </summary>
        /// <param name="serializer">The serializer to serialize the OAE Test in</param>
        public void SaveAsBatchData(ISerializer serializer)
        {
            this.Serialize(serializer, true);
        }

        /// <summary>
        /// Write order: version, then base data (only when not batch), then all factory properties,
        /// then creation date (only for batch). Batch data leaves out the base fields but still
        /// keeps the creation date. The reader must consume the fields in this same order.
        /// </summary>
        protected virtual void Serialize(ISerializer serializer, bool asBatchData)
        {
            SerializableUtil.WriteVersion(serializer, this.Version);

            if (!asBatchData)
            {
                base.Serialize(serializer);
            }

            this.propertyFactory.Serialize(serializer);
            if (asBatchData)
            {
                this.creationDateProperty.Serialize(serializer);
            }
        }

        /// <summary>
        /// Only 1.0 records are changed. For any other version this method does nothing.
        /// </summary>
        protected void UpdateVersionData(string oldVersion)
        {
            if (oldVersion == OAEScreenerTest.Version10)
            {
                // Protocols stored by moniker in 1.0 are rewritten to their raw data. A protocol
                // that is not recognised is left as it is.
                var updateProtocol = IxtadorOAEScreener.Protocol.GetValueByMoniker(this.Protocol);
                if (updateProtocol != null)
                {
                    this.Protocol = updateProtocol.RawData;
                }

                // A test type that cannot be converted keeps its stored value.
                var updateTestType = Model.TestType.Convert(this.TestType);
                if (updateTestType != null)
                {
                    this.TestType = updateTestType.Value;
                }

                // Version moves to the current one, so the next save writes the upgraded format.
                this.Version = OAEScreenerTest.CurrentVersion;
            }
        }

        /// <summary>
        /// The checks are independent ifs and the protocol groups do not overlap, so at most one
        /// assignment applies. If Protocol matches none of them, TestType is left unchanged.
        /// Modified protocols map to the same type as their base protocol.
        /// </summary>
        protected void UpdateTestType()
        {
            if (Equals(this.Protocol, IxtadorOAEScreener.Protocol.TE64s.RawData) ||
                Equals(this.Protocol, IxtadorOAEScreener.Protocol.TE32s.RawData) ||
                Equals(this.Protocol, IxtadorOAEScreener.Protocol.TE15_40.RawData) ||
                Equals(this.Protocol, IxtadorOAEScreener.Protocol.TE07_40.RawData))
            {
                this.TestType = Model.TestType.TE.Value;
            }

            if (Equals(this.Protocol, IxtadorOAEScreener.Protocol.DP4s.RawData) ||
                Equals(this.Protocol, IxtadorOAEScreener.Protocol.DP2s.RawData) ||
                Equals(this.Protocol, IxtadorOAEScreener.Protocol.DP20_50.RawData) ||
                Equals(this.Protocol, IxtadorOAEScreener.Protocol.DP15_60.RawData))
            {
                this.TestType = Model.TestType.DP.Value;
            }

            if (Equals(this.Protocol, IxtadorOAEScreener.Protocol.DP16_80.RawData))
            {
                this.TestType = Model.TestType.DP_HF3.Value;
            }

            if (Equals(this.Protocol, IxtadorOAEScreener.Protocol.DP15_12.RawData))
            {
                this.TestType = Model.TestType.DP_HF4.Value;
            }

            if (Equals(this.Protocol, IxtadorOAEScreener.Protocol.DP15_60_Modified.RawData) ||
                Equals(this.Protocol, IxtadorOAEScreener.Protocol.DP20_50_Modified.RawData))
            {
                this.TestType = Model.TestType.DP.Value;
            }

            if (Equals(this.Protocol, IxtadorOAEScreener.Protocol.DP16_80_Modified.RawData))
            {
                this.TestType = Model.TestType.DP_HF3.Value;
            }

            if (Equals(this.Protocol, IxtadorOAEScreener.Protocol.DP15_12_Modified.RawData))
            {
                this.TestType = Model.TestType.DP_HF4.Value;
            }
        }

        /// <summary>
        /// Determines whether another test is of the same kind as this test.
        /// If other is null, it is considered to not be of the same kind
        /// </summary>
        /// <param name="other">The other IKind to determine if is of the same kind</param>
        /// <returns>true if the other test is of the same kind, else false</returns>
        public override bool IsSameKind(IKind other)
        {
            // Same kind means the same protocol, the same calendar day (time of day is ignored)
            // and an exact, case-sensitive instrument serial match. A null or non-OAE test is
            // never the same kind.
            var oaeTestEntity = other as IOAEScreenerTest;
            if (oaeTestEntity != null &&
                Equals(oaeTestEntity.Protocol, this.Protocol) &&
                oaeTestEntity.CreationDate.Date == this.CreationDate.Date &&
                oaeTestEntity.InstrumentSerialNo == this.InstrumentSerialNo)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the test is a member of this group
        /// </summary>
        /// <param name="group">OAE group to test IsSameGroup with</param>
        /// <param name="useTestDate">whether the creation dates must match as well</param>
        /// <returns>true if the test is a member of this group</returns>
        public bool IsSameGroup(OaeTestGroup group, bool useTestDate = true)
        {
            // The group's serial number is compared through its ToString text against the string
            // serial.
            var isGroupMember = group != null &&
                                group.Protocol == this.Protocol &&
                                group.InstrumentSerialNumber.ToString() == this.InstrumentSerialNo;
            // When useTestDate is false, tests from different days with the same protocol and
            // instrument fall into one group.
            isGroupMember = useTestDate ?
                isGroupMember && group.CreationDate.Date == this.CreationDate.Date :
                isGroupMember;

            return isGroupMember;
        }

        /// <summary>
        /// Determines whether this test has changed since creation or the last call to reset changed
        /// </summary>
        /// <returns>True, if the test has changed, else false</returns>
        public override bool IsChanged()
        {
            // The test counts as changed if either the base fields or any factory property
            // changed.
            return base.IsChanged() || this.propertyFactory.IsChanged();
        }

        /// <summary>
        /// Resets the changed state  of this test
        /// </summary>
        public override void ResetIsChanged()
        {
            base.ResetIsChanged();
            // Both change trackers must be reset, or IsChanged would keep reporting true after a
            // reset.
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// The order of CreateProperty calls below does not affect values. Each property's initial
        /// value comes from the chooser, which reads from either the source test or the
        /// deserializer.
        /// </summary>
        private void CtorHelper(IValueChooser<IOAEScreenerTest> initialValueChooser)
        {
            this.propertyFactory = new PropertyFactory<OAEScreenerTest>();

            this.propertyFactory.CreateProperty(OAEScreenerTest.IdPropertyName, out this.idProperty, initialValueChooser.Choose(x => x.Id));
            this.propertyFactory.CreateProperty(OAEScreenerTest.InstrumentSerialNoPropertyName, out this.instrumentSerialNoProperty, initialValueChooser.Choose(x => x.InstrumentSerialNo));
            this.propertyFactory.CreateProperty(OAEScreenerTest.ProbeSerialPropertyName, out this.probeSerialProperty, initialValueChooser.Choose(x => x.ProbeSerial));
            this.propertyFactory.CreateProperty(OAEScreenerTest.TestTypePropertyName, out this.testTypeProperty, initialValueChooser.Choose(x => x.TestType));
            this.propertyFactory.CreateProperty(OAEScreenerTest.NumberFrequenciesPropertyName, out this.numberFrequenciesProperty, initialValueChooser.Choose(x => x.NumberFrequencies));
            this.propertyFactory.CreateProperty(OAEScreenerTest.ProtocolPropertyName, out this.protocolProperty, initialValueChooser.Choose(x => x.Protocol));
            this.propertyFactory.CreateProperty(OAEScreenerTest.EarPropertyName, out this.earProperty, initialValueChooser.Choose(x => x.Ear));
            this.propertyFactory.CreateProperty(OAEScreenerTest.TAvgPropertyName, out this.tAvgProperty, initialValueChooser.Choose(x => x.TAvg));
            this.propertyFactory.CreateProperty(OAEScreenerTest.PassSNRPropertyName, out this.passSNRProperty, initialValueChooser.Choose(x => x.PassSNR));
            this.propertyFactory.CreateProperty(OAEScreenerTest.PassFrequenciesPropertyName, out this.passFrequenciesProperty, initialValueChooser.Choose(x => x.PassFrequencies));
            this.propertyFactory.CreateProperty(OAEScreenerTest.MinPassValuePropertyName, out this.minPassValueProperty, initialValueChooser.Choose(x => x.MinPassValue));
            this.propertyFactory.CreateProperty(OAEScreenerTest.TestStatusPropertyName, out this.testStatusProperty, initialValueChooser.Choose(x => x.TestStatus));
            this.propertyFactory.CreateProperty(OAEScreenerTest.IsUnnamedPropertyName, out this.isUnnamedProperty, initialValueChooser.Choose(x => x.IsUnnamed));
            this.propertyFactory.CreateProperty(OAEScreenerTest.PatientIdentifier1PropertyName, out this.patientIdentifier1Property, initialValueChooser.Choose(x => x.PatientIdentifier1));
            this.propertyFactory.CreateProperty(OAEScreenerTest.PatientIdentifier2PropertyName, out this.patientIdentifier2Property, initialValueChooser.Choose(x => x.PatientIdentifier2));
            this.propertyFactory.CreateProperty(OAEScreenerTest.FrequencyLabelsPropertyName, out this.frequencyLabelsProperty, initialValueChooser.Choose(x => x.FrequencyLabels));
            this.propertyFactory.CreateProperty(OAEScreenerTest.RecordVersionPropertyName, out this.recordVersionProperty, initialValueChooser.Choose(x => x.RecordVersion));
            this.propertyFactory.CreateProperty(OAEScreenerTest.TestDataListPropertyName, out this.testDataListProperty, initialValueChooser.Choose(x => x.TestDataList));
            this.propertyFactory.CreateProperty(OAEScreenerTest.MarkedPropertyName, out this.markedProperty, initialValueChooser.Choose(x => x.Marked));
            this.propertyFactory.CreateProperty(OAEScreenerTest.ShowNormDataPropertyName, out this.showNormDataProperty, initialValueChooser.Choose(x => x.ShowNormData));

            // These defaults are applied only to values still null after creation, such as in a
            // new test or in a record that lacks them.
            this.TestType = this.TestType ?? Model.TestType.DP.Value;
            this.TestStatus = this.TestStatus ?? Model.TestStatus.None;
            this.Ear = this.Ear ?? Ear.Right;
            // This goes through the setter, which copies the value into a List. That list must
            // exist, because AddTestData and Dispose use it directly.
            this.TestDataList = this.TestDataList ?? new List<ITestData>();
            this.FrequencyLabels = this.FrequencyLabels ?? new List<FrequencyLabel>();

            // The display serial is converted once here. A later change to InstrumentSerialNo does
            // not update it.
            InstrumentSerialNumber = ShortText.Convert(this.InstrumentSerialNo);
            InstrumentDescription = ShortText.Convert(IxtadorOAEScreener.Properties.Resources.Corti);
        }

        private static string GetPropertyName(
            System.Linq.Expressions.Expression<Func<OAEScreenerTest, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}

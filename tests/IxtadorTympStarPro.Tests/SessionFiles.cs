/*
 * Builds session file XML for four schema versions out of small string fragments and deserializes
 * it for the tests. Each public version method passes a gender and a version number to Client,
 * which wraps what Settings and DataSet emit. Those methods use the number, 1 to 4, to leave out
 * elements the version lacks. Group builders such as TympGroup, GrowthGroup and MultiHzTymp are
 * reused with other values for the diagnostic, screener and wide band tests, so editing one
 * fragment changes several tests. The tests edit this text with exact string and regex
 * replacements, so the element order and spacing here are part of what they match.
 */
using System.IO;
using System.Xml.Serialization;

namespace IxtadorTympStarPro.Tests
{
    /// <summary>
    /// Session files as a TympStar Pro writes them, one per schema version, and the reading that
    /// the suite does with them (XmlSerializer over the version's Client). Versions share the
    /// element names; each file holds only what its version knows.
    /// </summary>
    internal static class SessionFiles
    {
        /// <summary>
        /// Guid of the marked right-ear diagnostic group; the left group gets a different one.
        /// </summary>
        public const string RightTympGuid = "0a6e1f34-5d1c-4a52-9d1f-0b0f7d3e1a01";
        /// <summary>
        /// The growth group's Threshold element names this Guid, and the second reading carries it,
        /// which makes that reading the marked threshold.
        /// </summary>
        public const string ThresholdGuid = "0a6e1f34-5d1c-4a52-9d1f-0b0f7d3e1a03";
        /// <summary>
        /// Shared by the wide band AbsData's WbNormId and the norm's Id attribute, linking the
        /// group to its norm.
        /// </summary>
        public const string WbNormGuid = "0a6e1f34-5d1c-4a52-9d1f-0b0f7d3e1a09";

        /// <summary>
        /// Deserializes the text into the given version's Client type, with a new serializer built
        /// on each call. Text that does not fit the type's schema throws from Deserialize.
        /// </summary>
        public static T Read<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                // The reader is disposed after the call whether or not deserializing throws.
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// The 1.0, 1.1 and 1.2.1 files carry Female, which survives lifting; the 2.0 file carries
        /// Unspecified.
        /// </summary>
        public static string OneZero() => Client("Female", Settings(1) + DataSet(1));

        public static string OneOne() => Client("Female", Settings(2) + DataSet(2));

        public static string OneTwoOne() => Client("Female", Settings(3) + DataSet(3));

        public static string TwoZero() => Client("Unspecified", Settings(4) + DataSet(4));

        /// <summary>
        /// All versions share the same Client namespace. The report is padded with spaces, the
        /// module version is always 1.0 and the session Guid is s-1; tests that need other values
        /// replace these by string.
        /// </summary>
        private static string Client(string gender, string session) =>
            "<Client xmlns=\"uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab\">" +
            "<Guid>7b1c2d3e-4f50-4a61-8b72-93a4b5c6d7e8</Guid><FirstName>Ada</FirstName><LastName>Lovelace</LastName>" +
            "<Id>P-17</Id><Gender>" + gender + "</Gender><DateOfBirth>1980-02-03</DateOfBirth>" +
            "<Session Created=\"2024-05-06T10:00:00\"><Guid>s-1</Guid>" +
            "<DeviceInfo><Serial>TSP-0815</Serial><LicenseNumber>L-1</LicenseNumber><DeviceName>TympStar Pro</DeviceName><LastCalDate>2024-01-15</LastCalDate></DeviceInfo>" +
            "<Report>  Good seal  </Report><Module ModuleVersion=\"1.0\" ModuleName=\"TympStar Pro\" />" +
            "<Reliability>Good</Reliability><Examiner>Dr Quinn</Examiner><ProbeSerialNumber>PR-9</ProbeSerialNumber>" +
            session + "</Session></Client>";

        // version: 1 = 1.0, 2 = 1.1, 3 = 1.2.1, 4 = 2.0
        private static string Settings(int version) =>
            "<TestDataSettings>" +
            (version >= 2 ? "<TestDataContralateralEarSide>Stimulus</TestDataContralateralEarSide>" : "") +
            (version >= 3 ? "<ScreenerDataSettings><TympanometryDataSettings><Gradient>TympWidth</Gradient></TympanometryDataSettings></ScreenerDataSettings>" : "") +
            "<TympanometryDataSettings><Gradient>Ratio</Gradient></TympanometryDataSettings>" +
            ReflexSettings("ReflexDataSettings", "") + ReflexSettings("ReflexDecayDataSettings", "") +
            (version >= 2 ? ReflexSettings("ReflexLatencyDataSettings", "<MeasurementProtocol>Standard</MeasurementProtocol>") : "") +
            (version >= 3 ? ReflexSettings("EtfPatulousDataSettings", "") : "") +
            "</TestDataSettings>";

        /// <summary>
        /// Every reflex kind gets the same settings: a 226 Hz time scaling of 30000 and an
        /// admittance scaling of 0.32, which become the reflex axis maxima. The extra text goes
        /// before the closing tag and is used for the latency protocol.
        /// </summary>
        private static string ReflexSettings(string name, string extra) =>
            "<" + name + "><PreStimulusTime>50</PreStimulusTime>" +
            "<TimeScalings><TimeScaling ProbeToneFrequency=\"226Hz\" Scaling=\"30000\" /></TimeScalings>" +
            "<AdmittanceScalings><AdmittanceScaling ProbeToneFrequency=\"226Hz\" Scaling=\"0.32\" /></AdmittanceScalings>" +
            "<Admittance>Y</Admittance><ClickRate>50</ClickRate>" + extra + "</" + name + ">";

        /// <summary>
        /// Writes two diagnostic groups, right marked and left not, and one group for each reflex
        /// kind. Latency data is added from 1.1, multi-frequency data from 1.2.1, and the
        /// eustachian tube sets, wide band set and screener from 2.0. The screener set sits after
        /// TestDataSet, so the first ReflexDataGroup in the text is always the diagnostic one.
        /// </summary>
        private static string DataSet(int version) =>
            "<TestDataSet>" +
            "<TympanometryDataSet>" + TympGroup(version, RightTympGuid, "Right", true, "1.24", "-20,0.82,12") +
            TympGroup(version, "0a6e1f34-5d1c-4a52-9d1f-0b0f7d3e1a02", "Left", false, "1.5", "10,0.4,8") + "</TympanometryDataSet>" +
            "<ReflexDataSet>" + GrowthGroup(version) + "</ReflexDataSet>" +
            "<ReflexDecayDataSet>" + DecayGroup() + "</ReflexDecayDataSet>" +
            (version >= 2 ? "<ReflexLatencyDataSet>" + LatencyGroup(version) + "</ReflexLatencyDataSet>" : "") +
            (version >= 3 ? "<MultiHzDataSet>" + MultiHzGroup() + "</MultiHzDataSet>" : "") +
            (version >= 4 ? EustachianTubeSets() + WideBandSet() : "") +
            "</TestDataSet>" +
            (version >= 4 ? "<ScreenerTestDataSet>" + Screener() + "</ScreenerTestDataSet>" : "");

        /// <summary>
        /// Labels and ticks share the same positions, and the spacing of those positions gives the
        /// tick interval, as in 200 for -400,-200,0,200.
        /// </summary>
        private static string Axis(string name, double min, double max, string labels) =>
            "<" + name + "><Labels><Positions Values=\"" + labels + "\" /><Precision>0</Precision><Intervals>4</Intervals></Labels>" +
            "<Ticks><Positions Values=\"" + labels + "\" /><Precision>0</Precision><Intervals>4</Intervals></Ticks>" +
            "<Min>" + min + "</Min><Max>" + max + "</Max><Precision>1</Precision></" + name + ">";

        /// <summary>
        /// X runs from -400 to 200 daPa and y from 0 to 1.5. Every tympanogram group and
        /// multi-frequency display reuses this scaling.
        /// </summary>
        private static string Scaling() =>
            "<DataScaling>" + Axis("XAxisScaling", -400, 200, "-400,-200,0,200") + Axis("YAxisScaling", 0, 1.5, "0,0.5,1,1.5") + "</DataScaling>";

        /// <summary>
        /// Volume and peak are written as given, and the peak holds pressure, admittance and a
        /// third field. BaselineConfiguration appears from 1.2.1. The points list ends with an
        /// unreadable entry, so six of its seven entries convert.
        /// </summary>
        private static string TympGroup(int version, string guid, string ear, bool marked, string volume, string peak) =>
            "<TympanometryDataGroup Guid=\"" + guid + "\" TestTime=\"2024-05-06T10:05:00\">" +
            "<EarSide>" + ear + "</EarSide><ProbeToneFrequency>226Hz</ProbeToneFrequency><Marked>" + (marked ? "true" : "false") + "</Marked>" +
            "<TestErrorCode>NoError</TestErrorCode><TestType>Tympanometry</TestType><SweepRate>200</SweepRate><PressureRange>Normal</PressureRange>" +
            "<AutoSequence>true</AutoSequence><CurrentTympData /><Compensated>true</Compensated><Admittance>Y</Admittance>" +
            (version >= 3 ? "<BaselineConfiguration>Negative Tail</BaselineConfiguration>" : "") + Scaling() +
            "<Items><TympanometryData Guid=\"t-1\" TestTime=\"2024-05-06T10:05:30\"><EarSide>" + ear + "</EarSide>" +
            "<ProbeToneFrequency>226Hz</ProbeToneFrequency><TestType>Tympanometry</TestType><Volume>" + volume + "</Volume>" +
            "<VolumeGradient>0.31</VolumeGradient><PressureGradient>85</PressureGradient><TestDirection>PositiveToNegative</TestDirection>" +
            "<StartPressure>200</StartPressure><TympanogramTypeY type=\"A\" subtype=\"d\" /><TympanogramTypeBG type=\"1B1G\" />" +
            "<Peaks><Peak Admittance=\"Y\">" + peak + "</Peak></Peaks>" +
            "<Points>200,0.30,4;100,0.41,6;0,0.70,10;-20,0.82,12;-100,0.45,7;-200,0.33,5;bad</Points></TympanometryData></Items>" +
            "</TympanometryDataGroup>";

        /// <summary>
        /// Builds one growth reading whose middle point, at 500 ms, has the peak's admittance and
        /// the reading's intensity, so the curve peaks where the peak says. The peak must hold at
        /// least two comma-separated fields for Split to find the admittance.
        /// </summary>
        private static string ReflexItem(string guid, string intensity, string peak, string result) =>
            "<ReflexData Guid=\"" + guid + "\" TestTime=\"2024-05-06T10:10:00\"><EarSide>Right</EarSide><ProbeToneFrequency>226Hz</ProbeToneFrequency>" +
            "<Stimulus>PureTone1000</Stimulus><StimulusEar>Ipsi</StimulusEar><StimulusType>Pulsed</StimulusType>" +
            "<IntensityLevel>" + intensity + "</IntensityLevel><Pressure>-20</Pressure><OnTime>500</OnTime><OffTime>1000</OffTime>" +
            "<Peak>" + peak + "</Peak><ReflexResult>" + result + "</ReflexResult><Points>0,0,1,0;500," + peak.Split(',')[1] + ",2," + intensity + ";1500,0,1,0</Points></ReflexData>";

        /// <summary>
        /// Holds two readings: one at level 90 with result NR, and the threshold at 95 with result
        /// Yes. Inversions appear from 1.1. The screener reuses this group with a changed stimulus
        /// ear.
        /// </summary>
        private static string GrowthGroup(int version) =>
            "<ReflexDataGroup Guid=\"r-1\" TestTime=\"2024-05-06T10:10:00\"><EarSide>Right</EarSide><TestErrorCode>NoError</TestErrorCode>" +
            "<ReflexType>Growth</ReflexType><Stimulus>PureTone1000</Stimulus><StimulusEar>Ipsi</StimulusEar><StimulusType>Pulsed</StimulusType>" +
            "<ProbeToneFrequency>226Hz</ProbeToneFrequency><Threshold>" + ThresholdGuid + "</Threshold><ThresholdSeek>true</ThresholdSeek>" +
            "<ReflexResult>Yes</ReflexResult><AutoSequence>false</AutoSequence><ReflexTiming>Auto</ReflexTiming><ThresholdLevel>95</ThresholdLevel><TestId>1</TestId>" +
            "<Items>" + ReflexItem("0a6e1f34-5d1c-4a52-9d1f-0b0f7d3e1a04", "90", "500,0.01,2,90", "NR") + ReflexItem(ThresholdGuid, "95", "500,0.05,3,95", "Yes") + "</Items>" +
            (version >= 2 ? "<Inversions><Inversion ProbeFrequency=\"226Hz\" Inverted=\"true\" /></Inversions>" : "") +
            "</ReflexDataGroup>";

        /// <summary>
        /// Holds one contralateral 500 Hz reading with no StimulusType, an OnTime of 10000 and a
        /// last point at 10000 ms, which one test moves to 61000. The Decay element's first field,
        /// 6500, is the expected half-decay time.
        /// </summary>
        private static string DecayGroup() =>
            "<ReflexDecayDataGroup Guid=\"d-1\" TestTime=\"2024-05-06T10:20:00\"><EarSide>Left</EarSide><ProbeToneFrequency>226Hz</ProbeToneFrequency>" +
            "<TestErrorCode>NoError</TestErrorCode><ReflexResult>Yes</ReflexResult><AutoSequence>false</AutoSequence>" +
            "<Items><ReflexDecayData Guid=\"d-2\" TestTime=\"2024-05-06T10:20:30\"><EarSide>Left</EarSide><ProbeToneFrequency>226Hz</ProbeToneFrequency>" +
            "<Stimulus>PureTone500</Stimulus><StimulusEar>Contra</StimulusEar><IntensityLevel>100</IntensityLevel><Pressure>-10</Pressure>" +
            "<OnTime>10000</OnTime><OffTime>0</OffTime><Peak>1000,0.2,4,100</Peak><Points>0,0,0,0;5000,0.1,2,100;10000,0.05,1,100</Points>" +
            "<ReflexResult>Yes</ReflexResult><Decay>6500,0.1,2,100</Decay></ReflexDecayData></Items></ReflexDecayDataGroup>";

        /// <summary>
        /// 2.0 writes measured points and calculated values as attributes with Argument lists, and
        /// older versions write them as child elements. Both describe P1 at 60 of a 100 total and a
        /// Rise of 140, so the converted results match.
        /// </summary>
        private static string LatencyGroup(int version) =>
            "<ReflexLatencyDataGroup Guid=\"l-1\" TestTime=\"2024-05-06T10:30:00\"><EarSide>Right</EarSide><ProbeToneFrequency>226Hz</ProbeToneFrequency>" +
            "<TestErrorCode>NoError</TestErrorCode><ReflexType>Latency</ReflexType><Stimulus>PureTone2000</Stimulus><StimulusEar>Ipsi</StimulusEar>" +
            "<StimulusType>Steady</StimulusType><ClickRate>0</ClickRate><TestId>3</TestId>" +
            "<Items><ReflexLatencyData Guid=\"l-2\" TestTime=\"2024-05-06T10:30:30\"><EarSide>Right</EarSide><ProbeToneFrequency>226Hz</ProbeToneFrequency>" +
            "<Stimulus>PureTone2000</Stimulus><StimulusEar>Ipsi</StimulusEar><IntensityLevel>95</IntensityLevel><Pressure>5</Pressure>" +
            "<OnTime>300</OnTime><OffTime>0</OffTime><Peak>200,0.05,3</Peak><Points>0,0.0,1,0;100,0.02,2,95;200,0.05,3,95;300,0.03,2,95</Points>" +
            "<NumberOfAverages>8</NumberOfAverages><PreStimulusTime>40</PreStimulusTime><Measurements>" +
            (version >= 4
                ? "<Measurement Name=\"Norris\" Selected=\"true\"><MeasuredPoints><MeasuredPoint Label=\"P1\" PointType=\"Onset\" Time=\"60\" AbsoluteTime=\"100\">" +
                  "<Arguments><Argument Key=\"ResponseSide\" Value=\"On\" /><Argument Key=\"PercentOfMax\" Value=\"10\" /></Arguments></MeasuredPoint></MeasuredPoints>" +
                  "<CalculatedValues><CalculatedValue Label=\"Rise\" ValueType=\"ms\" Value=\"140\"><Arguments><Argument Key=\"FirstPoint\" Value=\"P1\" />" +
                  "<Argument Key=\"SecondPoint\" Value=\"P2\" /><Argument Key=\"Operator\" Value=\"Difference\" /></Arguments></CalculatedValue></CalculatedValues></Measurement>"
                : "<Measurement Name=\"Norris\" Selected=\"true\"><MeasuredPoints><MeasuredPoint><Label>P1</Label><Time>60</Time><TotalTime>100</TotalTime>" +
                  "<TimeFromStimulus>On</TimeFromStimulus><EventArg>10</EventArg></MeasuredPoint></MeasuredPoints><CalculatedValues><CalculatedValue>" +
                  "<Label>Rise</Label><Time>140</Time><First>P1</First><Second>P2</Second><Operator>-</Operator></CalculatedValue></CalculatedValues></Measurement>") +
            "</Measurements></ReflexLatencyData></Items></ReflexLatencyDataGroup>";

        /// <summary>
        /// The Guid is built from the frequency. The points are 200 and -400 daPa at 0.3 on either
        /// side of the peak, so the peak minus the first point is the peak admittance minus 0.3:
        /// 0.8 gives 0.5 and 1.4 gives 1.1.
        /// </summary>
        private static string MultiHzTymp(string frequency, string peak) =>
            "<MultiHzTympanometryData Guid=\"m-" + frequency + "\" TestTime=\"2024-05-06T10:40:00\"><EarSide>Right</EarSide>" +
            "<ProbeToneFrequency>" + frequency + "</ProbeToneFrequency><TestType>MultiHz</TestType><Volume>1.1</Volume><VolumeGradient>0.3</VolumeGradient>" +
            "<PressureGradient>80</PressureGradient><TestDirection>PositiveToNegative</TestDirection><StartPressure>200</StartPressure>" +
            "<Peaks><Peak Admittance=\"Y\">" + peak + "</Peak></Peaks><Points>200,0.3,5;" + peak + ";-400,0.3,5</Points></MultiHzTympanometryData>";

        /// <summary>
        /// Holds raw tympanograms at 226 and 700 Hz with peaks of 0.8 and 1.4, and a live copy that
        /// repeats 226 Hz. The resonance and saved tympanograms name 700 as their frequency, and
        /// the standard tympanogram takes the shared scaling.
        /// </summary>
        private static string MultiHzGroup() =>
            "<MultiHzDataGroup Guid=\"m-1\" TestTime=\"2024-05-06T10:40:00\"><EarSide>Right</EarSide><TestErrorCode>NoError</TestErrorCode>" +
            "<IsComplete>true</IsComplete><StartPressure>200</StartPressure><PressureRange>Normal</PressureRange><SweepRate>200</SweepRate>" +
            "<ClientAge>Infant</ClientAge><Frequencies>226,700</Frequencies>" +
            "<MultiHzLiveTympData>" + MultiHzTymp("226Hz", "-20,0.8,10") + "</MultiHzLiveTympData>" +
            "<MultiHzRawTympDatas><MultiHzRawTympData>" + MultiHzTymp("226Hz", "-20,0.8,10") + "</MultiHzRawTympData>" +
            "<MultiHzRawTympData>" + MultiHzTymp("700Hz", "-20,1.4,40") + "</MultiHzRawTympData></MultiHzRawTympDatas>" +
            "<MultiHzStandardTympData><Admittance>Y</Admittance><Compensated>true</Compensated>" + Scaling() + "</MultiHzStandardTympData>" +
            "<MultiHzDeltaData><Admittance>Y</Admittance></MultiHzDeltaData>" +
            "<MultiHzResonanceTympData><Admittance>Y</Admittance><Compensated>false</Compensated>" + Scaling() + "<Frequency>700</Frequency></MultiHzResonanceTympData>" +
            "<MultiHzSavedTympDatas><MultiHzSavedTympData><Admittance>Y</Admittance><Compensated>true</Compensated>" + Scaling() +
            "<Frequency>700</Frequency></MultiHzSavedTympData></MultiHzSavedTympDatas></MultiHzDataGroup>";

        /// <summary>
        /// The perforated test is for the left ear, with a maximum of 400 daPa, a 30 s duration and
        /// pressure points in ms with two openings and one closing. The intact group holds one
        /// right-ear tympanogram swept negative to positive, with a shift of -35.7 daPa. The
        /// patulous group holds one no-stimulus recording of three points, with its condition
        /// labels as attributes.
        /// </summary>
        private static string EustachianTubeSets() =>
            "<EtfPerforatedDataSet><EtfPerforatedData Guid=\"p-1\" TestTime=\"2024-05-06T11:00:00\"><EarSide>Left</EarSide>" +
            "<ProbeToneFrequency>226Hz</ProbeToneFrequency><Marked>true</Marked><TestErrorCode>NoError</TestErrorCode><TestType>EtfPerforated</TestType>" +
            "<MaxPressure>400</MaxPressure><Duration>30</Duration>" + Scaling() + "<Points>0,0;1500,120;3000,250</Points>" +
            "<OpenPoints>1500,300;2500,280</OpenPoints><ClosedPoints>2000,150</ClosedPoints></EtfPerforatedData></EtfPerforatedDataSet>" +
            "<EtfIntactDataSet><EtfIntactDataGroup Guid=\"i-1\" TestTime=\"2024-05-06T11:10:00\"><EarSide>Right</EarSide>" +
            "<ProbeToneFrequency>226Hz</ProbeToneFrequency><Marked>true</Marked><TestErrorCode>NoError</TestErrorCode><TestType>EtfIntact</TestType>" +
            "<SweepRate>50</SweepRate><PressureRange>Wide</PressureRange><AutoSequence>false</AutoSequence><CurrentTympData /><Compensated>true</Compensated>" +
            "<Admittance>Y</Admittance><BaselineConfiguration>Auto</BaselineConfiguration>" + Scaling() +
            "<Items><EtfIntactData Guid=\"i-2\" TestTime=\"2024-05-06T11:10:30\"><EarSide>Right</EarSide><ProbeToneFrequency>226Hz</ProbeToneFrequency>" +
            "<TestErrorCode>NoError</TestErrorCode><TestType>EtfIntact</TestType><Volume>0.96</Volume><VolumeGradient>2.6</VolumeGradient>" +
            "<PressureGradient>90</PressureGradient><Pressure>-25</Pressure><TestDirection>NegativeToPositive</TestDirection><StartPressure>-400</StartPressure>" +
            "<Peaks><Peak Admittance=\"Y\">-25,0.6,9</Peak></Peaks><Points>-400,0.3,4;-25,0.6,9;200,0.3,4</Points>" +
            "<Shifts><Shift Admittance=\"Y\" Dapa=\"-35.7\" /></Shifts></EtfIntactData></Items></EtfIntactDataGroup></EtfIntactDataSet>" +
            "<EtfPatulousDataSet><EtfPatulousDataGroup Guid=\"q-1\" TestTime=\"2024-05-06T11:20:00\"><EarSide>Right</EarSide>" +
            "<ProbeToneFrequency>226Hz</ProbeToneFrequency><TestErrorCode>NoError</TestErrorCode><ClickRate>50</ClickRate><ReflexResult>Yes</ReflexResult>" +
            "<AutoSequence>false</AutoSequence><Items><EtfPatulousData Guid=\"q-2\" TestTime=\"2024-05-06T11:20:30\"><EarSide>Right</EarSide>" +
            "<ProbeToneFrequency>226Hz</ProbeToneFrequency><Stimulus>None</Stimulus><StimulusEar>None</StimulusEar><IntensityLevel>0</IntensityLevel>" +
            "<Pressure>0</Pressure><OnTime>0</OnTime><OffTime>0</OffTime><Peak /><Points>0,0.01,1,0;500,0.03,2,0;1000,0.02,1,0</Points>" +
            "<PreStimulusTime>0</PreStimulusTime><Decay /><TestConditionType type=\"Breathing\" label=\"Normal breathing\" abbreviatedlabel=\"NB\" />" +
            "</EtfPatulousData></Items></EtfPatulousDataGroup></EtfPatulousDataSet>";

        /// <summary>
        /// The screener reuses the 2.0 tympanogram builder for the left ear, with volume 0.88 and
        /// peak -50. It also reuses the growth group with every Ipsi stimulus ear changed to
        /// Contra, both the group's and each reading's.
        /// </summary>
        private static string Screener() =>
            "<ScreenerData Guid=\"sc-1\" TestTime=\"2024-05-06T11:30:00\"><EarSide>Left</EarSide><ProbeToneFrequency>226Hz</ProbeToneFrequency>" +
            "<Marked>true</Marked><TestErrorCode>NoError</TestErrorCode><TympanometryDataSet>" + TympGroup(4, "sc-2", "Left", true, "0.88", "-50,0.55,9") +
            "</TympanometryDataSet><ReflexDataSets><ReflexDataSet>" + GrowthGroup(4).Replace("<StimulusEar>Ipsi</StimulusEar>", "<StimulusEar>Contra</StimulusEar>") +
            "</ReflexDataSet></ReflexDataSets></ScreenerData>";

        /// <summary>
        /// Builds one right-ear group whose only tympanogram comes from MultiHzTymp with its
        /// TestType renamed. Absorbance blocks list three values per frequency, and each block ends
        /// in a semicolon. The calculated set has blocks at 0 and -20 daPa. The norm sits in its
        /// own namespace with two values per frequency. Gradient Off is the set's own setting,
        /// which one test replaces.
        /// </summary>
        private static string WideBandSet() =>
            "<WbTympDataSet><WbTympDataGroup Guid=\"0a6e1f34-5d1c-4a52-9d1f-0b0f7d3e1a08\" TestTime=\"2024-05-06T10:50:00\">" +
            "<EarSide>Right</EarSide><TestErrorCode>NoError</TestErrorCode><IsComplete>true</IsComplete><StartPressure>200</StartPressure>" +
            "<PressureRange>Normal</PressureRange><SweepRate>200</SweepRate><BaselineConfiguration>Positive Tail</BaselineConfiguration>" +
            "<ClientAge>Adult</ClientAge><WbClientAge><Name>Adult</Name><Id>age-1</Id></WbClientAge><Frequencies>226,1000,2000</Frequencies>" +
            "<WbTympDatas><WbTympData>" + MultiHzTymp("226Hz", "-20,0.7,10").Replace("MultiHz</TestType>", "WideBandTympanometry</TestType>") + "</WbTympData></WbTympDatas>" +
            "<WbtAvgPeak><Pressure>-20</Pressure><Absorbance>0.62</Absorbance></WbtAvgPeak><WbtTabPeaks>-20</WbtTabPeaks><AbsTabAbsPeaks /><AbsTabReflPeaks />" +
            "<WbtData><Frequency>1000</Frequency><ShowWbtCurve>true</ShowWbtCurve><ShowFrequencyCurve>true</ShowFrequencyCurve><ShowCustAvgCurve>false</ShowCustAvgCurve></WbtData>" +
            "<TympData><Admittance>Y</Admittance><Compensated>true</Compensated><Frequency>226</Frequency></TympData>" +
            "<AbsData><Pressure>0</Pressure><GraphType>Absorbance</GraphType><Peak>true</Peak><Ambient>false</Ambient><ShowNorm>true</ShowNorm><WbNormId>" + WbNormGuid + "</WbNormId></AbsData>" +
            "<WbAsorbanceMeasured><WbAsorbanceData Pressure=\"0\">0.2,0.3,0.4;0.5,0.6,0.7;0.8,0.9,0.95;</WbAsorbanceData></WbAsorbanceMeasured>" +
            "<WbAsorbanceCalculated><WbAsorbanceData Pressure=\"0\" AdultAvg=\"0.5\" ChildAvg=\"0.4\">0.2,0.3,0.4;0.5,0.6,0.7;0.8,0.9,0.95;</WbAsorbanceData>" +
            "<WbAsorbanceData Pressure=\"-20\" AdultAvg=\"0.6\" ChildAvg=\"0.45\">0.25,0.35,0.45;0.55,0.65,0.75;0.85,0.9,0.97;</WbAsorbanceData></WbAsorbanceCalculated>" +
            "<WbUserTabs />" +
            "</WbTympDataGroup>" +
            "<WbNorms><WbNorm Id=\"" + WbNormGuid + "\" Version=\"1\" xmlns=\"WbNormData\"><Title>Adult norm</Title><Description>Two percentiles</Description>" +
            "<ClientAge>Adult</ClientAge><DualPointList><DualPoint Frequency=\"226\"><Value>0.1</Value><Value>0.3</Value></DualPoint>" +
            "<DualPoint Frequency=\"1000\"><Value>0.4</Value><Value>0.8</Value></DualPoint></DualPointList></WbNorm></WbNorms>" +
            "<DisplayPeaks>true</DisplayPeaks><Gradient>Off</Gradient></WbTympDataSet>";
    }
}

#pragma warning disable 1570,1584,1591

using System;
using System.Collections.Generic;
using System.Linq;

// Third Party

using ValbeLia;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml;

using ValbeLia.IxtadorCore.Framework;
using Model = ValbeLia.IxtadorTympanometry.Domain.Model;
using BaselineMode = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.BaselineMode;
using TestBattery = ValbeLia.IxtadorCore.Domain.ModelEntities.TestBattery<ValbeLia.IxtadorCore.Domain.ModelEntities.Test>;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    /// <summary>
    /// Convert Allegro APX file to TestBattery
    /// </summary>
    public partial class TympStarProConverter
	{
        /// <summary>
        /// This function reads version 13 APX files.
        /// </summary>
        private static TestBattery LoadTympFileFromApx( string          fileNameWithPath,
                                                        AllegroDataReader    reader,
                                                        ushort          dataFormatVersion )
        {
            // APX file format version 13 will be used. 10 and 12 are not supported.
            if( (dataFormatVersion != 13) )
            {
                // Every format version other than 13 is rejected here, so nothing is read from the
                // stream and the caller receives null instead of a battery; callers must handle
                // that null.
                Logger.Error( string.Format( "Unsupported APX file version: {0}", dataFormatVersion ) );
                // The reader is left at whatever position it had on entry, because no field has
                // been consumed yet.
                return null;
            }

            // Collects every test in the order it is produced: first-block diagnostic test, its
            // ipsi reflexes, its contra reflexes, then the same sequence for the second block.
            List<Test> formattedData = new List<Test>();

            //
            // Init version info
            //
            DataFormatVersionInfo v = new DataFormatVersionInfo( dataFormatVersion );


            //varibles:
            //==================================================
            //Container for Clinical information
            //=========================================================
            ClinicalSessionInfo clinicalSessInfo = new ClinicalSessionInfo();
            // Only the Identifier is filled below; the object is handed unchanged otherwise to the
            // TestBattery at the end.
            PatientDemographics patientDemographics = new PatientDemographics();

            //==============================================
            //Container for Diagnostic Right channel variables
            //==============================================
            DiagnosticTympanometry diagTymRightEar = new DiagnosticTympanometry();
            // Going by the code, the test built from the first channel block is tagged Ear.Left,
            // and its reflex tests copy this Ear value later on.
            diagTymRightEar.Ear = Ear.Left;
            diagTymRightEar.BaselineStatus = OnOff.On;
            // Baseline status and originating device are set up front and are set again when the
            // block fills in the rest of the fields.
            diagTymRightEar.OriginatingDevice = TympanometerTypes.Allegro;

            //==============================================
            //Container for Diagnostic Left channel variables  
            //==============================================
            DiagnosticTympanometry diagTymLeftEar = new DiagnosticTympanometry();
            // The test built from the second channel block is tagged Ear.Right; its reflex tests
            // inherit this value as well.
            diagTymLeftEar.Ear = Ear.Right;
            diagTymLeftEar.BaselineStatus = OnOff.On;
            diagTymLeftEar.OriginatingDevice = TympanometerTypes.Allegro;


            //======================================
            // Probe Area
            //=========================================
            
            string sSerialNumber = reader.ReadString(9);   // Set Probe Serial Number
            // The same serial text is assigned to both diagnostic tests here and later to every
            // reflex test of both channels.
            ShortText probeSerialNumber = new ShortText(sSerialNumber);
            // The raw string is also kept in sSerialNumber, which later feeds ProbeSerialNumber on
            // each diagnostic test.
            diagTymRightEar.InstrumentSerialNumber = probeSerialNumber;
            diagTymLeftEar.InstrumentSerialNumber = probeSerialNumber;

            //===================================
            // Patient Area
            //===========================================
            
            //Set Patient ID
            string sPatientID = reader.ReadString(3);
            // Only this three-character patient ID is taken from the header; no other demographic
            // field is read.
            patientDemographics.Identifier = new ShortText(sPatientID);
            
            // The value is discarded; the read exists only to move the stream past this field so
            // the date is read from the right offset.
            reader.ReadUInt16();

            //Get the test date
            DateTime srpDateTime = reader.ReadDateTime();

            //Assign creation/date and ear to the tests
            diagTymRightEar.CreationDate = srpDateTime;
            // Both tests get the same date, and the reflex tests later copy it from the diagnostic
            // test of their channel.
            diagTymLeftEar.CreationDate = srpDateTime;

            // The GUID is read to advance the stream and is not used; the battery is built with
            // Guid.Empty instead.
            reader.ReadGuid();

            //===============================  
            // Test Area 
            //===============================
            
            //Skip 2 bytes of test config
            reader.ReadUInt16();

            //Skip 2 bytes of Tymp Memo points and TEalypoints
            reader.ReadUInt16();

            //Skip 2 byte of AA Tymp num memo points
            reader.ReadUInt16();

            //
            // Init boolean variables
            //
            ushort isTestProbeToneActivated    = reader.ReadUInt16();
            // This flag decides whether the second channel block is present and read at all; the
            // first flag is only used later when deciding whether to add tests.
            ushort isTestRefPressureActivated  = reader.ReadUInt16();

            //
            // Implicitly positioned data skipped.
            //
            reader.ReadUInt16();
            // These two discarded values complete the header; the first channel block starts right
            // after them.
            reader.ReadUInt16();

            // The condition holds for every value of the flag, so the first channel block is read
            // whenever the version check passed, keeping the reader aligned for the second block.
            if( isTestProbeToneActivated != 0 || isTestProbeToneActivated == 0 )
            {
                // One immittance vector is loaded per measurement step in file order; each Load
                // advances the shared reader, and the vectors are used only when the compliance
                // curves are built.
                ImmittanceVector[]  immVector = new ImmittanceVector[NO_OF_MEASUREMENT_STEPS];

                for( int i = 0; i < NO_OF_MEASUREMENT_STEPS; i++ )
                {
                    immVector[i] = new ImmittanceVector();
                    immVector[i].Load(reader);
                }
                // Four values are skipped after the vectors; the count must stay at four or every
                // field after this point shifts.
                reader.ReadUInt16();
                reader.ReadUInt16();
                reader.ReadUInt16();
                reader.ReadUInt16();

                //#6. Implicitly positioned data skipped.
                if( v.DISPLAY_REFLEX_THRESHOLD )
                {
                    // This extra field is present only when the version info says reflex
                    // thresholds are displayed, so the read is conditional to match that layout.
                    reader.ReadUInt16();
                }

                // A non-zero value turns on both the compliance curve points and the reflex test
                // output for this block.
                ushort  isReflexExpected    = reader.ReadUInt16();
                // Holds one entry per reflex mode; entry 0 gates the ipsi reflex tests and entry
                // 1, when present, gates the contra reflex tests.
                ushort[]    reflexMeta          = reader.ReadUInt16Array(v.NUM_REFLEX_MODES);
                // Discarded field read only to reach the baseline mode that follows.
                reader.NextInt16();

                // The mode value is used as an array index into the summaries and curves, so it
                // must lie between 0 and NUM_BASELINE_MODES minus 1 or the lookups below throw.
                BaselineMode    currMode    = (BaselineMode)reader.NextInt16();

                //#11. Implicitly positioned data skipped.
                reader.ReadUInt16();

                //#12. Set Probe Frequency (Hz)
                UInt16              probeToneFreq                   = reader.ReadUInt16();

                // The copy is what each summary receives when it loads, while the original drives
                // the ProbeTone choice and the add conditions.
                UInt16              tmpProbeToneFreq                = probeToneFreq;

                // The rate, curve probe tone and point count are consecutive fields; the point
                // count later bounds how many curve points are read into the plot.
                UInt16              pressureRate                    = reader.ReadUInt16();
                UInt16              curveProbeToneFreq              = reader.ReadUInt16();
                UInt16              numDataPoints                   = reader.ReadUInt16();

                //#13. Start pressure
                Int16               startPressure                   = reader.NextInt16();

                //#14. Stop pressure
                Int16               stopPressure                    = reader.NextInt16();

                // A summary is loaded for every baseline mode, back to back, even though only one
                // is used, because each one occupies space in the stream before the operating
                // points.
                TympSummary[] tymSummary = new TympSummary[v.NUM_BASELINE_MODES];

                for( int baselineModeIndex = 0; baselineModeIndex < v.NUM_BASELINE_MODES; baselineModeIndex++ )
                {
                    tymSummary[baselineModeIndex] = new TympSummary();
                    tymSummary[baselineModeIndex].Load( reader, tmpProbeToneFreq );
                }

                // The selected summary supplies the peak compliance, gradient, peak pressure and
                // ear canal volume for this block's test and line.
                TympSummary currTympSummary = tymSummary[(int)currMode];

                //  Get Max Complaince from Tym Result
                double maxCompl = currTympSummary.MaxCompliance;
                ComplUnit maxComplUnit = new ComplUnit(currTympSummary.MaxComplianceUnit);
                // The raw value is scaled by the unit's divisor, so a raw 150 with a divisor of
                // 100 yields 1.5.
                maxCompl = maxCompl / maxComplUnit.Divisor;

                // Get Gradient from Tym Result
                double gradient = currTympSummary.GradientValue;
                ComplUnit gradientUnit = new ComplUnit(currTympSummary.GradientUnit);
                // Dividing by this unit's divisor scales the gradient; the same unit also decides
                // the gradient status further down.
                gradient = gradient / gradientUnit.Divisor;

                // Get the Peak Pressure
                Int16 peakPressure  = currTympSummary.PeakPressure;

                // Get Volume from Tym Result
                double volume = currTympSummary.EarCanalVolumeValue;
                ComplUnit volumeUnit = new ComplUnit(currTympSummary.EarCanalVolumeUnit);
                // Same scaling as above; the result is rounded to one decimal place where it is
                // stored.
                volume = volume / volumeUnit.Divisor;

                // The operating points follow the summaries and are read whether or not curves are
                // built, so the reflex data after them is found at the right place.
                short[] operatingPointArray = reader.ReadInt16Array(NO_OF_MEASUREMENT_STEPS);
                // Stays empty unless reflexes are expected; an empty list leaves the line without
                // points and the Y axis untouched.
                List<XyPair>    pointList   = new List<XyPair>();

                //Read Tym List if the Test Complaince Mode is on
                if (isReflexExpected != 0)
                {
                    // One curve array is built per baseline mode from the shared pressure range,
                    // operating points and vectors, each with its own summary's baseline value.
                    ComplCrv[][]    compliance  = new ComplCrv[v.NUM_BASELINE_MODES][];

                    for( int baselineModeCount = 0; baselineModeCount < v.NUM_BASELINE_MODES; baselineModeCount++ )
                    {
                        ComplCrv[] Tmpcompliance = CreateComplCrv(  startPressure,
                                                                    stopPressure,
                                                                    numDataPoints,
                                                                    operatingPointArray,
                                                                    immVector,
                                                                    curveProbeToneFreq,
                                                                    tymSummary[baselineModeCount].BaselineMmhos,
                                                                    (BaselineMode)baselineModeCount );  
                        compliance[baselineModeCount] = Tmpcompliance;
                    }

                    // Only the first curve for the current baseline mode is plotted; curves for
                    // the other modes are built but not used afterwards.
                    ComplCrv                currentCompliance       = compliance[(int)currMode][0];
                    List<IComplPoint>       tymList                 = currentCompliance.ComplPoint.ToList();   
                    // The divisor of the curve's own unit scales every Y value in the loop below.
                    float                   divisor                 = currentCompliance.ComplUnit.Divisor;

                    // The curve must contain at least numDataPoints points, otherwise indexing
                    // tymList throws ArgumentOutOfRangeException.
                    for( int j = 0; j < numDataPoints; j++)
                    {
                        // Pressure becomes X unchanged and compliance is scaled, so a point with
                        // Arg1 of 150 and a divisor of 100 becomes (pressure, 1.5).
                        XyPair  xyPair = new XyPair
                        {
                            X = tymList[j].Pressure,
                            Y = tymList[j].Compliance.Arg1 / divisor
                        };

                        pointList.Add(xyPair);
                    }
                }

                //Add Probe Tone to Diagnostic right ear structure 
                if (probeToneFreq == 226)
                {
                    // Only 226, 678 and 1000 Hz map to a ProbeTone value; any other frequency is
                    // logged and the test keeps its default probe tone.
                    diagTymRightEar.ProbeTone = ProbeTone.Hz226;
                }
                else if (probeToneFreq == 678)
                {
                    diagTymRightEar.ProbeTone = ProbeTone.Hz678;
                }
                else if (probeToneFreq == 1000)
                {
                    diagTymRightEar.ProbeTone = ProbeTone.Hz1000;
                }
                else
                {
                    // The error is only logged; reading continues and the test is still built and
                    // may still be added.
                    Logger.Error( string.Format( "Not supported probe tone {0} from Allegro APX file.", probeToneFreq ) );
                }

                // Assign to the fields of the Diagnostic structure
                diagTymRightEar.CreationDate = srpDateTime;
                diagTymRightEar.OriginatingDevice = TympanometerTypes.Allegro;
                // Rounded to one decimal place with the default midpoint rule of Math.Round, so a
                // scaled 1.26 is stored as 1.3.
                diagTymRightEar.EarCanalVolumeOrC1 = Math.Round( volume, 1 );

                //Assign pressure gradient status       
                if (object.Equals(gradientUnit.ArgUnit1, ComplUnit.Deka_Pascal))
                { diagTymRightEar.GradientStatus = Model.GradientStatus.TympWithDaPa; }
                else if (object.Equals(gradientUnit.ArgUnit1, ComplUnit.CubicCentiMetre_100) ||
                        object.Equals(gradientUnit.ArgUnit1, ComplUnit.MilliLitre_100) ||
                        object.Equals(gradientUnit.ArgUnit1, ComplUnit.Milli_mho))
                { diagTymRightEar.GradientStatus = Model.GradientStatus.RatioMl; }
                else
                    diagTymRightEar.GradientStatus = Model.GradientStatus.Off;

                // Only the start pressure is stored on the test; the stop pressure is used solely
                // to build the compliance curves.
                diagTymRightEar.StartPressure = new Pressure(startPressure);
                diagTymRightEar.AutoSequence = OnOff.Off;
                diagTymRightEar.BaselineStatus = OnOff.On;
                diagTymRightEar.OrigBaselineStatus = OnOff.On;
                diagTymRightEar.InstrumentDescription = new ShortText(TympanometerTypes.Allegro.ToString());
                diagTymRightEar.ProbeSerialNumber = sSerialNumber;
                diagTymRightEar.AdmittanceStatus = AdmittanceStatus.Y;
                // The X axis range is fixed at -400 to 200 regardless of the start and stop
                // pressure read from the file.
                diagTymRightEar.XAxisMinimum = -400.0;
                diagTymRightEar.XAxisMaximum = 200.0;

                // Y axis is proportional to admittance points in the ImmittanceVector - find max and min of that.
                if (pointList.Count > 0)
                {
                    // Min and Max throw on an empty sequence, hence the count guard; for Y values
                    // 0.1, 0.9 and 0.4 the axis runs from 0.1 to 0.9.
                    diagTymRightEar.YAxisMinimum = pointList.Min(e => e.Y);
                    diagTymRightEar.YAxisMaximum = pointList.Max(e => e.Y);
                    // The original scale range records the same bounds so the initial Y scale can
                    // be restored later.
                    diagTymRightEar.OrigYScaleRange = new ScaleRange(diagTymRightEar.YAxisMinimum, diagTymRightEar.YAxisMaximum);
                }

                // Both channels use the positive tail baseline configuration.
                diagTymRightEar.BaselineConfiguration = BaselineConfiguration.PositiveTail;

                // Assign to the fields of the Diagnostic tym line structure values
                DiagnosticLine line = new DiagnosticLine
                {
                    TestDateTime = srpDateTime,
                    Volume = Math.Round(volume, 1),
                    PressureGradient = Double.NaN,
                    GradientStatus = diagTymRightEar.GradientStatus,
                    AdmittanceStatus = AdmittanceStatus.Y,
                    PeakCompliance = maxCompl,
                    PeakPressure = new Pressure(peakPressure),
                    PressureRange = PressureRange.Normal,
                    PressureRateValue = pressureRate,
                    SweepDirection = Enumeration<SweepDirection>.DefaultValue
                };

                // Assign Pressure gradient accordingly
                if (object.Equals(diagTymRightEar.GradientStatus, Model.GradientStatus.RatioMl))
                {
                    // For a volume-based gradient the value goes into VolumeGradient and Gradient,
                    // leaving PressureGradient at NaN.
                    line.VolumeGradient = gradient;
                    line.Gradient = gradient;
                }
                else if (object.Equals(diagTymRightEar.GradientStatus, Model.GradientStatus.TympWithDaPa))
                {
                    // For a pressure-based gradient the value replaces the NaN in
                    // PressureGradient; with status Off no gradient field is set.
                    line.PressureGradient = gradient;
                    line.Gradient = gradient;
                }

                // Add the TympPlot points to point List
                foreach (XyPair point in pointList)
                {
                    // Points are added in curve order, which is the order the plot draws them.
                    line.Add(point);
                }

                //Add line to Diagnostic right ear tympanometry
                diagTymRightEar.Add(line);

                // The test is added when the first-block flag is non-zero or the probe tone
                // frequency is non-zero; if both are zero its reflex tests are skipped the same
                // way.
                if( ( isTestProbeToneActivated != 0 ) || ( probeToneFreq != 0 ) )
                {
                    formattedData.Add( diagTymRightEar );
                }


                //==================================================
                // Read the Reflex measurements for the left ear...
                //==================================================
                ProbeSpecificResults[]  reflexRes   = new ProbeSpecificResults[v.NUM_REFLEX_MODES];
                // Reflex results are read whether or not they are later used, because their bytes
                // lie between this block and the next in the stream.
                reflexRes[0]                        = ProbeSpecificResults.Read(v, reader);
                // The first reflex mode's results are always treated as ipsilateral stimulation.
                reflexRes[0].reflexType             = Two_Zero.StimulusEar.Ipsi;

                // The array length equals NUM_REFLEX_MODES, so a second, contralateral result set
                // is read only when the version defines two reflex modes.
                if(reflexRes.Length > 1)
                {
                    ProbeSpecificResults preserved = ProbeSpecificResults.Read( v, reader );
                    reflexRes[1]        = preserved;
                    reflexRes[1].reflexType             = Two_Zero.StimulusEar.Contra;
                }

                // Only generate reflex for "Left"...
                if( isReflexExpected != 0 )
                {
                    // Ipsi reflex tests are output only when their metadata entry is exactly 1;
                    // any other value skips them although they were read.
                    if( ( reflexMeta[0] == 1 ) )
                    {
                        // Each reflex growth test is stamped with the date, serial, description
                        // and ear of this block's diagnostic test, so those fields must be set
                        // before this loop.
                        foreach (ReflexGrowthTympanometry reflexTyp in reflexRes[0].ReflexTests)
                        {
                            reflexTyp.CreationDate = diagTymRightEar.CreationDate;
                            reflexTyp.OriginatingDevice = TympanometerTypes.Allegro;
                            reflexTyp.InstrumentSerialNumber = probeSerialNumber;
                            reflexTyp.InstrumentDescription = diagTymRightEar.InstrumentDescription;
                            reflexTyp.AutoSequence = OnOff.Off;
                            reflexTyp.AdmittanceStatus = AdmittanceStatus.Y;

                            reflexTyp.Ear = diagTymRightEar.Ear;

                            // Each reflex growth test is marked, not inverted and tied to the
                            // probe side.
                            reflexTyp.Marked = true;
                            reflexTyp.Inverted = false;
                            reflexTyp.ContralateralEarSide = ContralateralEarSide.Probe;
                            reflexTyp.OriginatingDevice = TympanometerTypes.Allegro;
                            reflexTyp.ThresholdSeek = OnOff.Off;

                            // Every threshold test inside the growth test gets the same stamps
                            // plus start and stop hearing levels of 0 dB.
                            foreach (ReflexThresholdTympanometry reflex in reflexTyp.Reflexes)
                            {
                                reflex.CreationDate = diagTymRightEar.CreationDate;
                                reflex.OriginatingDevice = TympanometerTypes.Allegro;
                                reflex.InstrumentSerialNumber = probeSerialNumber;
                                reflex.InstrumentDescription = diagTymRightEar.InstrumentDescription;
                                reflex.AutoSequence = OnOff.Off;
                                reflex.AdmittanceStatus = AdmittanceStatus.Y;

                                reflex.Ear = diagTymRightEar.Ear;

                                reflex.Inverted = false;
                                reflex.ContralateralEarSide = ContralateralEarSide.Probe;
                                reflex.OriginatingDevice = TympanometerTypes.Allegro;
                                reflex.ThresholdSeek = OnOff.Off;
                                reflex.StartHearingLevel = new Decibel(0.0);
                                reflex.StopHearingLevel = new Decibel(0.0);
                            }

                            // Uses the same add rule as the diagnostic test, so a block whose flag
                            // and frequency are both zero adds no tests.
                            if( ( isTestProbeToneActivated != 0 ) || ( probeToneFreq != 0 ) )
                            {
                                formattedData.Add( reflexTyp );
                            }
                        }
                    }

                    // The length check guards the index for versions with a single reflex mode,
                    // where reflexMeta has only one entry.
                    if( ( reflexMeta.Length > 1 ) && ( reflexMeta[1] == 1 ) )
                    {
                        // Contra tests are stamped like the ipsi tests and also receive the probe
                        // serial from the diagnostic test.
                        foreach (ReflexGrowthTympanometry reflexTym in reflexRes[1].ReflexTests)
                        {
                            reflexTym.CreationDate = diagTymRightEar.CreationDate;
                            reflexTym.OriginatingDevice = TympanometerTypes.Allegro;
                            reflexTym.InstrumentSerialNumber = probeSerialNumber;
                            reflexTym.InstrumentDescription = diagTymRightEar.InstrumentDescription;
                            reflexTym.ProbeSerialNumber = diagTymRightEar.ProbeSerialNumber;
                            reflexTym.AutoSequence = OnOff.Off;
                            reflexTym.AdmittanceStatus = AdmittanceStatus.Y;

                            reflexTym.Ear = diagTymRightEar.Ear;

                            reflexTym.Marked = true;
                            reflexTym.Inverted = false;
                            reflexTym.ContralateralEarSide = ContralateralEarSide.Probe;
                            reflexTym.OriginatingDevice = TympanometerTypes.Allegro;
                            reflexTym.ThresholdSeek = OnOff.Off;

                            // Threshold tests inside each contra growth test get the same stamps
                            // and the fixed 0 dB hearing levels.
                            foreach (ReflexThresholdTympanometry reflex in reflexTym.Reflexes)
                            {
                                reflex.CreationDate = diagTymRightEar.CreationDate;
                                reflex.OriginatingDevice = TympanometerTypes.Allegro;
                                reflex.InstrumentSerialNumber = probeSerialNumber;
                                reflex.InstrumentDescription = diagTymRightEar.InstrumentDescription;
                                reflex.AutoSequence = OnOff.Off;
                                reflex.AdmittanceStatus = AdmittanceStatus.Y;

                                reflex.Ear = diagTymRightEar.Ear;

                                reflex.Inverted = false;
                                reflex.ContralateralEarSide = ContralateralEarSide.Probe;
                                reflex.OriginatingDevice = TympanometerTypes.Allegro;
                                reflex.ThresholdSeek = OnOff.Off;
                                reflex.StartHearingLevel = new Decibel(0.0);
                                reflex.StopHearingLevel = new Decibel(0.0);
                            }

                            if( ( isTestProbeToneActivated != 0 ) || ( probeToneFreq != 0 ) )
                            {
                                // Contra tests are appended after all ipsi tests of this block.
                                formattedData.Add( reflexTym );
                            }

                        }
                    }
                }
            }

            //Read Left ear tympanometry data
            if (isTestRefPressureActivated != 0)
            {
                //
                // Read ImmittanceVector...
                //
                ImmittanceVector[] immVector = new ImmittanceVector[NO_OF_MEASUREMENT_STEPS];

                // The second block starts with its own set of immittance vectors, loaded in the
                // same order and count as the first block's.
                for( int i = 0; i < NO_OF_MEASUREMENT_STEPS; i++ )
                {
                    immVector[i] = new ImmittanceVector();
                    immVector[i].Load( reader );
                }

                //
                // Implicitly positioned differential admittance data skipped
                //
                reader.ReadUInt16();
                // Four skipped values, matching the first block's layout; changing the count
                // shifts every later field.
                reader.ReadUInt16();
                reader.ReadUInt16();
                reader.ReadUInt16();

                //#6.Implicitly positioned data skipped.
                if( v.DISPLAY_REFLEX_THRESHOLD )
                {
                    // The same version-dependent field as in the first block, read only when
                    // reflex thresholds are displayed.
                    reader.ReadUInt16();
                }

                // Gates the curve points and the reflex test output for the second block.
                ushort isReflexExpected     = reader.ReadUInt16();

                // One entry per reflex mode, with entry 0 for ipsi and entry 1 for contra, just as
                // in the first block.
                ushort[] reflexMeta         = reader.ReadUInt16Array( v.NUM_REFLEX_MODES );

                //#9. Implicitly positioned data skipped.
                reader.NextInt16();

                //Set Current Baseline model
                BaselineMode currMode       = (BaselineMode)reader.NextInt16();

                //#11. Implicitly positioned data skipped.
                reader.ReadUInt16();

                //#12. Set Probe Frequency (Hz)
                UInt16 probeToneFreq = reader.ReadUInt16();

                //Create temp probe freq of the outside world
                UInt16 tmpProbeToneFreq = probeToneFreq;

                //Set Pressure Rate
                UInt16 pressureRate = reader.ReadUInt16();

                //Set Probe Frequency of the compliance curve
                UInt16 curveProbeToneFreq = reader.ReadUInt16();

                //Set number of curve data points
                UInt16 numDataPoints = reader.ReadUInt16();

                //#13. Start pressure
                Int16 startPressure = reader.NextInt16();

                //#14. Stop pressure
                Int16 stopPressure = reader.NextInt16();

                // All baseline mode summaries are loaded in sequence to keep the stream aligned,
                // and the current mode picks one.
                TympSummary[] tymSummary = new TympSummary[v.NUM_BASELINE_MODES];

                for (int baselineModeIndex = 0; baselineModeIndex < v.NUM_BASELINE_MODES; baselineModeIndex++)
                {
                    tymSummary[baselineModeIndex] = new TympSummary();
                    // Each summary receives this block's own probe tone frequency, not the first
                    // block's.
                    tymSummary[baselineModeIndex].Load(reader, tmpProbeToneFreq);
                }

                // The current mode must index a loaded summary, so it must lie between 0 and
                // NUM_BASELINE_MODES minus 1.
                TympSummary currTympSummary = tymSummary[(int)currMode];

                //  Get Max Complaince from Tym Result
                double maxCompl = currTympSummary.MaxCompliance;
                ComplUnit maxComplUnit = new ComplUnit(currTympSummary.MaxComplianceUnit);
                // Scaled by the unit divisor the same way as in the first block.
                maxCompl = maxCompl / maxComplUnit.Divisor;

                // Get Gradient from Tym Result
                double gradient = currTympSummary.GradientValue;
                ComplUnit gradientUnit = new ComplUnit(currTympSummary.GradientUnit);
                // The gradient unit also decides the gradient status below.
                gradient = gradient / gradientUnit.Divisor;

                // Get the Peak Pressure
                Int16 peakPressure = currTympSummary.PeakPressure;

                // Get Volume from Tym Result
                double volume = currTympSummary.EarCanalVolumeValue;
                ComplUnit volumeUnit = new ComplUnit(currTympSummary.EarCanalVolumeUnit);
                // Scaled here and rounded to one decimal where it is stored on the test and the
                // line.
                volume = volume / volumeUnit.Divisor;

                // Read for every second block, since the reflex results come after it.
                short[] operatingPointArray = reader.ReadInt16Array(NO_OF_MEASUREMENT_STEPS);
                // Remains empty when reflexes are not expected, leaving the line without points
                // and the Y axis at its defaults.
                List<XyPair> pointList = new List<XyPair>();

               
                //Read Tym List if the Test Complaince Mode is on
                if (isReflexExpected != 0)
                {
                    // Create Impedance for the compliance to plot
                    ComplCrv[][] compliance = new ComplCrv[v.NUM_BASELINE_MODES][];

                    // Curves are built for every baseline mode from this block's data, each with
                    // its own summary's baseline value.
                    for (int baselineModeCount = 0; baselineModeCount < v.NUM_BASELINE_MODES; baselineModeCount++)
                    {
                        ComplCrv[] TmpCompliance = CreateComplCrv(startPressure,
                                                              stopPressure,
                                                              numDataPoints,
                                                              operatingPointArray,
                                                              immVector,
                                                              curveProbeToneFreq,
                                                              tymSummary[baselineModeCount].BaselineMmhos,
                                                              (BaselineMode)baselineModeCount);
                        compliance[baselineModeCount] = TmpCompliance;

                    }

                    // Only the first curve of the current mode is plotted.
                    ComplCrv currentCompliance = compliance[(int)currMode][0];
                    List<IComplPoint> tymList = currentCompliance.ComplPoint.ToList();
                    float divisor = currentCompliance.ComplUnit.Divisor;

                    // The curve needs at least numDataPoints points or indexing tymList throws.
                    for (int j = 0; j < numDataPoints; j++)
                    {

                        // X is the pressure as stored and Y is compliance divided by the curve
                        // unit's divisor.
                        XyPair xyPair = new XyPair
                        {
                            X = tymList[j].Pressure,
                            Y = tymList[j].Compliance.Arg1 / divisor
                        };

                        pointList.Add(xyPair);
                    }
                }
                
                //Add Probe Tone to Diagnostic left ear structure 
                if (probeToneFreq == 226)
                {
                    // The same three supported frequencies as the first block; others are logged
                    // and the default probe tone is kept.
                    diagTymLeftEar.ProbeTone = ProbeTone.Hz226;
                }
                else if (probeToneFreq == 678)
                {
                    diagTymLeftEar.ProbeTone = ProbeTone.Hz678;
                }
                else if (probeToneFreq == 1000)
                {
                    diagTymLeftEar.ProbeTone = ProbeTone.Hz1000;
                }
                else
                {
                    Logger.Error( string.Format( "Not supported probe tone {0} from Allegro APX file.", probeToneFreq ) );
                }

                // Assign to the fields of the Diagnostic structure
                diagTymLeftEar.CreationDate = srpDateTime;
                diagTymLeftEar.OriginatingDevice = TympanometerTypes.Allegro;
                // The serial is assigned again here, with the same value set in the header
                // section.
                diagTymLeftEar.InstrumentSerialNumber = probeSerialNumber;
                diagTymLeftEar.EarCanalVolumeOrC1 = Math.Round(volume, 1);
                
                //Assign pressure gradient status       
                if (object.Equals(gradientUnit.ArgUnit1, ComplUnit.Deka_Pascal))
                { diagTymLeftEar.GradientStatus = Model.GradientStatus.TympWithDaPa; }
                else if(object.Equals(gradientUnit.ArgUnit1, ComplUnit.CubicCentiMetre_100) ||
                        object.Equals(gradientUnit.ArgUnit1, ComplUnit.MilliLitre_100) ||
                        object.Equals(gradientUnit.ArgUnit1, ComplUnit.Milli_mho))
                { diagTymLeftEar.GradientStatus = Model.GradientStatus.RatioMl; }
                else
                    diagTymLeftEar.GradientStatus = Model.GradientStatus.Off; 

                diagTymLeftEar.StartPressure = new Pressure(startPressure);
                diagTymLeftEar.AutoSequence = OnOff.Off;
                diagTymLeftEar.BaselineStatus = OnOff.On;
                diagTymLeftEar.OrigBaselineStatus = OnOff.On;
                diagTymLeftEar.InstrumentDescription = new ShortText(TympanometerTypes.Allegro.ToString());
                diagTymLeftEar.ProbeSerialNumber = sSerialNumber;
                diagTymLeftEar.AdmittanceStatus = AdmittanceStatus.Y;
                // The fixed X axis range matches the first block.
                diagTymLeftEar.XAxisMinimum = -400.0;
                diagTymLeftEar.XAxisMaximum = 200.0;

                // Y axis is proportional to admittance points in the ImmittanceVector - find max and min of that.
                if (pointList.Count > 0)
                {
                    // Guarded because Min and Max throw on an empty list.
                    diagTymLeftEar.YAxisMinimum = pointList.Min(e => e.Y);
                    diagTymLeftEar.YAxisMaximum = pointList.Max(e => e.Y);
                    diagTymLeftEar.OrigYScaleRange = new ScaleRange(diagTymLeftEar.YAxisMinimum, diagTymLeftEar.YAxisMaximum);
                }

                // Same baseline configuration as the first block.
                diagTymLeftEar.BaselineConfiguration = BaselineConfiguration.PositiveTail;

                // Assign to the fields of the Diagnostic tym line structure values
                DiagnosticLine line = new DiagnosticLine
                {
                    TestDateTime = srpDateTime,
                    Volume = Math.Round(volume, 1),
                    PressureGradient = Double.NaN,
                    GradientStatus = diagTymLeftEar.GradientStatus,
                    AdmittanceStatus = AdmittanceStatus.Y,
                    PeakCompliance = maxCompl,
                    PeakPressure = new Pressure(peakPressure),
                    PressureRange = PressureRange.Normal,
                    PressureRate = GetSweepRate(pressureRate),
                    PressureRateValue = pressureRate,
                    SweepDirection = Enumeration<SweepDirection>.DefaultValue
                };

                // Assign Pressure gradient accordingly
                if (object.Equals(diagTymLeftEar.GradientStatus, Model.GradientStatus.RatioMl))
                {
                    // Volume-based gradient fills VolumeGradient and Gradient, while
                    // PressureGradient stays NaN.
                    line.VolumeGradient = gradient;
                    line.Gradient = gradient;
                }
                else if (object.Equals(diagTymLeftEar.GradientStatus, Model.GradientStatus.TympWithDaPa))
                {
                    // Pressure-based gradient replaces the NaN in PressureGradient; status Off
                    // leaves the gradient fields unset.
                    line.PressureGradient = gradient;
                    line.Gradient = gradient;
                }

                // Add the TympPlot points to point List
                foreach (XyPair point in pointList)
                {
                    line.Add(point);
                }

                //Add line to Diagnostic left ear tympanometry
                diagTymLeftEar.Add(line);

                // Inside this block the flag is already non-zero, so the second diagnostic test is
                // added on every path that reaches here.
                if ((isTestRefPressureActivated != 0) || (probeToneFreq != 0))
                {
                    formattedData.Add(diagTymLeftEar);
                }

                ProbeSpecificResults[]  reflexResLeft   = new ProbeSpecificResults[ v.NUM_REFLEX_MODES ];
                // Read whether or not reflexes are expected, so the stream ends after this block's
                // reflex data.
                reflexResLeft[0]                           = ProbeSpecificResults.Read(v, reader);
                reflexResLeft[0].reflexType                = Two_Zero.StimulusEar.Ipsi;

                // The second reflex result set is read only when the version defines two reflex
                // modes.
                if( reflexResLeft.Length > 1 )
                {
                    reflexResLeft[1]                   = ProbeSpecificResults.Read( v, reader );
                    reflexResLeft[1].reflexType        = Two_Zero.StimulusEar.Contra;
                }
                
                //==================================================
                // Read the Reflex measurements for the right ear...
                //==================================================

                if( isReflexExpected != 0 )
                {
                    // Ipsi reflex tests of the second block are output only when metadata entry 0
                    // is exactly 1.
                    if (reflexMeta[0] == 1)
                    {
                        // Each growth test takes the date, serial, description, probe serial and
                        // ear of the second block's diagnostic test.
                        foreach (ReflexGrowthTympanometry reflexRight in reflexResLeft[0].ReflexTests)
                        {
                            reflexRight.CreationDate = diagTymLeftEar.CreationDate;
                            reflexRight.OriginatingDevice = TympanometerTypes.Allegro;
                            reflexRight.InstrumentSerialNumber = probeSerialNumber;
                            reflexRight.InstrumentDescription = diagTymLeftEar.InstrumentDescription;
                            reflexRight.ProbeSerialNumber = diagTymLeftEar.ProbeSerialNumber;
                            reflexRight.AutoSequence = OnOff.Off;
                            reflexRight.AdmittanceStatus = AdmittanceStatus.Y;

                            reflexRight.Ear = diagTymLeftEar.Ear;

                            reflexRight.Marked = true;
                            reflexRight.Inverted = false;
                            reflexRight.ContralateralEarSide = ContralateralEarSide.Probe;
                            reflexRight.OriginatingDevice = TympanometerTypes.Allegro;
                            reflexRight.ThresholdSeek = OnOff.Off;

                            // Every threshold test is stamped the same way and gets 0 dB start and
                            // stop hearing levels.
                            foreach (ReflexThresholdTympanometry reflex in reflexRight.Reflexes)
                            {
                                reflex.CreationDate = diagTymLeftEar.CreationDate;
                                reflex.OriginatingDevice = TympanometerTypes.Allegro;
                                reflex.InstrumentSerialNumber = probeSerialNumber;
                                reflex.InstrumentDescription = diagTymLeftEar.InstrumentDescription;
                                reflex.ProbeSerialNumber = diagTymLeftEar.ProbeSerialNumber;
                                reflex.AutoSequence = OnOff.Off;
                                reflex.AdmittanceStatus = AdmittanceStatus.Y;

                                reflex.Ear = diagTymLeftEar.Ear;

                                reflex.Inverted = false;
                                reflex.ContralateralEarSide = ContralateralEarSide.Probe;
                                reflex.OriginatingDevice = TympanometerTypes.Allegro;
                                reflex.ThresholdSeek = OnOff.Off;
                                reflex.StartHearingLevel = new Decibel(0.0);
                                reflex.StopHearingLevel = new Decibel(0.0);
                            }

                            // The block's flag is non-zero here, so each ipsi reflex test that
                            // reaches this point is added.
                            if ((isTestRefPressureActivated != 0) || (probeToneFreq != 0))
                            {
                                formattedData.Add(reflexRight);
                            }
                        }
                    }

                    // The length check keeps index 1 in range when there is only one reflex mode.
                    if ((reflexMeta.Length > 1) && (reflexMeta[1] == 1))
                    {
                        // Contra tests of the second block are stamped exactly like its ipsi
                        // tests.
                        foreach (ReflexGrowthTympanometry reflexRight in reflexResLeft[1].ReflexTests)
                        {
                            reflexRight.CreationDate = diagTymLeftEar.CreationDate;
                            reflexRight.OriginatingDevice = TympanometerTypes.Allegro;
                            reflexRight.InstrumentSerialNumber = probeSerialNumber;
                            reflexRight.InstrumentDescription = diagTymLeftEar.InstrumentDescription;
                            reflexRight.ProbeSerialNumber = diagTymLeftEar.ProbeSerialNumber;
                            reflexRight.AutoSequence = OnOff.Off;
                            reflexRight.AdmittanceStatus = AdmittanceStatus.Y;

                            reflexRight.Ear = diagTymLeftEar.Ear;

                            reflexRight.Marked = true;
                            reflexRight.Inverted = false;
                            reflexRight.ContralateralEarSide = ContralateralEarSide.Probe;
                            reflexRight.OriginatingDevice = TympanometerTypes.Allegro;
                            reflexRight.ThresholdSeek = OnOff.Off;

                            // Threshold tests within each contra growth test get the same stamps
                            // and 0 dB hearing levels.
                            foreach (ReflexThresholdTympanometry reflex in reflexRight.Reflexes)
                            {
                                reflex.CreationDate = diagTymLeftEar.CreationDate;
                                reflex.OriginatingDevice = TympanometerTypes.Allegro;
                                reflex.InstrumentSerialNumber = probeSerialNumber;
                                reflex.InstrumentDescription = diagTymLeftEar.InstrumentDescription;
                                reflex.ProbeSerialNumber = diagTymLeftEar.ProbeSerialNumber;
                                reflex.AutoSequence = OnOff.Off;
                                reflex.AdmittanceStatus = AdmittanceStatus.Y;

                                reflex.Ear = diagTymLeftEar.Ear;

                                reflex.Inverted = false;
                                reflex.ContralateralEarSide = ContralateralEarSide.Probe;
                                reflex.OriginatingDevice = TympanometerTypes.Allegro;
                                reflex.ThresholdSeek = OnOff.Off;
                                reflex.StartHearingLevel = new Decibel(0.0);
                                reflex.StopHearingLevel = new Decibel(0.0);
                            }

                            if ((isTestRefPressureActivated != 0) || (probeToneFreq != 0))
                            {
                                // Contra tests are appended last, so they are the final entries of
                                // the list passed to the TestBattery.
                                formattedData.Add(reflexRight);
                            }
                        }
                    }
                }
            }

            // Creates a "TestBattery"
            return new TestBattery(formattedData, clinicalSessInfo, patientDemographics, Guid.Empty );

		} //End private static TestBattery



	} //End class TympStarProConverter.cs

} //End namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml

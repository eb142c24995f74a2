/*
 * Converts TympStar Pro data into domain objects for screening and diagnostic reports.
 * FindScreenings walks a client's screener data sets and builds one ScreeningTympanometry per
 * selected screener, filling it with axis scaling, device details, tympanometry lines and reflex
 * rows. FindTestsFromApx reads a binary APX file whole, checks its leading format version and
 * passes the reader on to LoadTympFileFromApx. The reflex helpers work as a chain:
 * GetReflexesForType filters tests by stimulus ear, ReflexLevelsUsed turns those into sorted
 * distinct intensities, and GetLastReflexTest takes the highest level and looks it up with
 * GetReflexTest. CreateComplCrv fills an evenly spaced pressure axis and turns stored immittance
 * samples into three curves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml;
using NLog;
using AxisScaling = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.AxisScaling;
using BaselineConfiguration = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.BaselineConfiguration;
using Client = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Client;
using ContralateralEarSide = ValbeLia.IxtadorTympanometry.Domain.Model.ContralateralEarSide;
using ReflexData = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexData;
using ReflexDataGroup = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexDataGroup;
using ScreenerReflexData = ValbeLia.IxtadorTympanometry.Domain.Model.ScreenerReflexData;
using StimulusEar = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusEar;
using TympanometryData = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TympanometryData;
using TympanometryDataGroup = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TympanometryDataGroup;
using ScreenerData = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ScreenerData;
using BaselineMode = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.BaselineMode;
using StimulusType = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusType;
using Two_Zero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;

// ReSharper disable InconsistentNaming
// ReSharper disable InvalidXmlDocComment

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public partial class TympStarProConverter
    {
        /// <summary>
        /// Finds the screenings within a Client's Session.
        /// </summary>
        /// <param name="client">A TympStar Pro Client object as read from an .xml data file.</param>
        /// <returns>An IEnumerable collection of ScreeningTympanometry objects that contains any and all Screenings included
        /// in the TympStar client object.</returns>
        public static IEnumerable<ScreeningTympanometry> FindScreenings(Client client)
        {
            // Any exception during conversion is logged and becomes a null result, so a caller
            // sees the same null for a failure as for a session without screenings.
            try
            {
                // The null-conditional chain gives null when the client, its Session or the
                // screener set is missing, and the next check treats that the same as an empty
                // array.
                ScreenerData[] screeners = client?.Session?.ScreenerTestDataSet;

                if (screeners == null || !screeners.Any())
                {
                    return null;
                }

                // The contralateral ear side comes from session-wide settings and is shared by
                // every screening and every reflex row built below.
                var contralateralEarSide = GetContralateralEarSide(client.Session.TestDataSettings.TestDataContralateralEarSide);

                var screeningsList = new List<ScreeningTympanometry>();

                foreach (var screener in screeners)
                {
                    // A lone screener is always converted; when there are several, only those
                    // whose Marked value is true are kept.
                    if (screeners.Count() != 1 && screener.Marked != true)
                    {
                        continue;
                    }

                    // A selected screener with no tympanometry groups makes the whole method
                    // return null, discarding screenings already built in this loop.
                    if (screener == null || !screener.TympanometryDataSet.Any())
                    {
                        return null;
                    }
                    // Axis scaling, ear canal volume, compensation and baseline configuration are
                    // all taken from the first tympanometry group only.
                    var tympDataSetFirst = screener.TympanometryDataSet.First();

                    var yScale = tympDataSetFirst.DataScaling.YAxisScaling;
                    var xScale = tympDataSetFirst.DataScaling.XAxisScaling;

                    // When ToFirstTick gives NaN, the first-tick fields below fall back to the
                    // axis minimum; Equals on boxed doubles treats NaN as equal to NaN, so this
                    // test matches where == would not.
                    double xAxisFirstTick = ToFirstTick(xScale.Labels.Positions.Values);
                    double yAxisFirstTick = ToFirstTick(yScale.Labels.Positions.Values);
                    
                    var screening = new ScreeningTympanometry
                    {
                        CreationDate = screener.TestTime,
                        Ear = GetEar(screener.EarSide),
                        ProbeTone = GetProbeTone(screener.ProbeToneFrequency),
                        EarCanalVolumeOrC1 = screener.TympanometryDataSet.First().Items.First().Volume,
                        YAxisMinimum = yScale.Min,
                        YAxisMaximum = yScale.Max,
                        YAxisFirstTick = Convert.ToDecimal((Equals(yAxisFirstTick, double.NaN)) ? yScale.Min : yAxisFirstTick),
                        YAxisTickInterval = ToTickInterval(yScale.Labels.Positions.Values),
                        XAxisMinimum = xScale.Min,
                        XAxisMaximum = xScale.Max,
                        XAxisFirstTick = Convert.ToDecimal((Equals(xAxisFirstTick, double.NaN)) ? xScale.Min : xAxisFirstTick),
                        XAxisTickInterval = ToTickInterval(xScale.Labels.Positions.Values),
                        BaselineStatus =
                            screener.TympanometryDataSet.First().Compensated
                                ? OnOff.On
                                : OnOff.Off,
                        InstrumentDescription = new ShortText(client.Session.DeviceInfo.DeviceName),
                        InstrumentSerialNumber = new ShortText(client.Session.DeviceInfo.Serial),
                        OriginatingDevice = TympanometerTypes.TympStarPro,
                        ProbeSerialNumber = client.Session.ProbeSerialNumber,
                        ExaminerName = (string)new ShortText(client.Session.Examiner),
                        Reliability = (string)new ShortText(client.Session.Reliability),
                        ContralateralEarSide = contralateralEarSide
                    };

                    // Gradient status is set only when both nested settings objects exist;
                    // otherwise the screening keeps its default gradient status.
                    if (client.Session.TestDataSettings.ScreenerDataSettings != null 
                        && client.Session.TestDataSettings.ScreenerDataSettings.TympanometryDataSettings != null)
                    {
                        screening.GradientStatus = GetGradientStatus(client.Session.TestDataSettings.ScreenerDataSettings.TympanometryDataSettings.Gradient);
                    }

                    // Only the positive-tail, negative-tail and auto values are mapped; any other
                    // configuration leaves the screening's baseline configuration unset.
                    if (screener.TympanometryDataSet.First().BaselineConfiguration == BaselineConfiguration.PositiveTail)
                    {
                        screening.BaselineConfiguration = IxtadorTympanometry.Domain.Model.BaselineConfiguration.PositiveTail;
                    }
                    else if (screener.TympanometryDataSet.First().BaselineConfiguration == BaselineConfiguration.NegativeTail)
                    {
                        screening.BaselineConfiguration = IxtadorTympanometry.Domain.Model.BaselineConfiguration.NegativeTail;
                    }
                    else if (screener.TympanometryDataSet.First().BaselineConfiguration == BaselineConfiguration.Auto)
                    {
                        screening.BaselineConfiguration = IxtadorTympanometry.Domain.Model.BaselineConfiguration.Auto;
                    }

                    // Each tympanometry group is converted with BuildScreeningTympanometries and
                    // only the first line of the result is added, giving one line per group.
                    foreach (var tympanometry in screener.TympanometryDataSet.Select(tympanometryDataGroup => BuildScreeningTympanometries(client, tympanometryDataGroup)))
                    {
                        screening.Add(tympanometry.Lines.First());
                    }

                    // ReflexDataSets is nested, each element being a sequence of reflex groups,
                    // and both levels are flattened into ScreenerReflexData rows.
                    foreach (var reflexDataSet in screener.ReflexDataSets)
                    {
                        foreach (var logReflex in reflexDataSet)
                        {
                            // The ear comes from the screener rather than the reflex group.
                            // Intensity is the first item's level written with the invariant
                            // culture, so 95 becomes "95", and is an empty string when there are
                            // no items or the level is NaN.
                            screening.Add(new ScreenerReflexData()
                            {
                                Ear = GetEar(screener.EarSide),
                                StimulusEarStatus = GetStimulusEarStatusFromReflex(logReflex),
                                ReflexFrequency = GetStimulus(logReflex.Stimulus),
                                ReflexResult = GetReflexTestResults(logReflex.ReflexResult),
                                Intensity = logReflex.Items.Any() && !double.IsNaN(logReflex.Items[0].IntensityLevel)
                                    ? logReflex.Items[0].IntensityLevel.ToString(CultureInfo.InvariantCulture)
                                    : string.Empty,
                                ContralateralEarSide = contralateralEarSide
                            });
                        }
                    }

                    screeningsList.Add(screening);
                }
                return screeningsList;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Maps the XML stimulus ear to a screening status: Ipsi gives Ipsilateral, Contra gives
        /// Contralateral, and anything else gives the enumeration's default value.
        /// </summary>
        private static ScreeningStimulusEarStatus GetStimulusEarStatusFromReflex(ReflexDataGroup reflex)
        {
            if (Equals(reflex.StimulusEar, StimulusEar.Ipsi)
                || Equals(reflex.StimulusEar, StimulusEar.Ipsi)
                || Equals(reflex.StimulusEar, StimulusEar.Ipsi))
            {
                return ScreeningStimulusEarStatus.Ipsilateral;
            }
            else if (Equals(reflex.StimulusEar, StimulusEar.Contra)
                    || Equals(reflex.StimulusEar, StimulusEar.Contra)
                    || Equals(reflex.StimulusEar, StimulusEar.Contra))
            {
                return ScreeningStimulusEarStatus.Contralateral;
            }
            else
            {
                return Enumeration<ScreeningStimulusEarStatus>.DefaultValue;
            }
        }

        /**********************
         * 
         * Methods for Diagnostic Report
         * 
         ***********************/

        /// <summary>
        /// Finds Test Battery from APX file.
        /// </summary>
        /// <param name="path"> Directory that holds the file.</param>
        /// <param name="fileName"> Name of the file to be loaded.</param>
        /// <returns> Return a test battery with all the file's data.</returns>
        public static TestBattery<Test> FindTestsFromApx(string path, string fileName)
        {
            TestBattery<Test> testBatt;
            //Open file
            var filePath = path + "\\" + fileName;
            // The path is joined with a backslash separator; FileMode.Open throws when the file
            // does not exist, and unlike FindScreenings this method lets exceptions reach the
            // caller.
            Stream stream = new FileStream(filePath, FileMode.Open);
            //Get the bytes of the file
            var buffer = new byte[stream.Length];
            // The whole file is read into one buffer sized from the stream length, and the stream
            // is closed before parsing starts.
            stream.Read(buffer, 0, (int)stream.Length);
            stream.Close();

            AllegroDataReader inputStream = new AllegroDataReader(buffer);
            // The first two bytes hold the format version; only version 13 is accepted, and the
            // reader is passed on already positioned past those bytes.
            ushort formatVersion = inputStream.ReadUInt16();
            if (formatVersion == 13)
            {
                //Open files that have the correct format
                testBatt = LoadTympFileFromApx(filePath, inputStream, formatVersion);
            }
            else
            {
                //Throw exception if a file with the wrong format is loaded
                Logger.Error("Unsupported APX Data Format version:" + formatVersion);
                // Any other version is logged and then thrown as a general Exception.
                throw new Exception("Unsupported Data Format version:" + formatVersion);
            }
            return testBatt;
        }

        /*
         * Get a reflex test from the log based on freq, level, side.
         */
        public static ReflexThresholdTympanometry GetReflexTest(short freq, double level, StimulusEar stimulusEar, List<ReflexGrowthTympanometry> reflexTests)
        {
            // The stimulus ear is converted with StimulusType.None so it can be compared with the
            // status stored on each reflex.
            var earSide = GetStimulusEarStatus(stimulusEar, StimulusType.None);
            foreach (var reflex in reflexTests)
            {
                // Only the first reflex of each test is examined: its probe-tone moniker must
                // equal freq's decimal string (1000 matches "1000"), its first trace intensity
                // must equal level exactly, and its stimulus ear status must match. The first test
                // passing all three checks is returned, and null when none does.
                if (reflex.Reflexes?.ToList()?[0].ProbeTone.Moniker == freq.ToString())
                {
                    if (Equals(reflex.Reflexes?.ToList()?[0]?.Traces?.ToList()?[0].Intensity.Value, Convert.ToDouble(level)))
                    {
                        if (Equals(reflex.Reflexes?.ToArray()?[0]?.StimulusEarStatus, earSide))
                        {
                            return reflex;
                        }
                    }
                }
            }
            return null;
        }

        /* 
         * Return the list of reflex levels used for a reflex type.
         */
        public static List<double> ReflexLevelsUsed(StimulusEar type, List<ReflexGrowthTympanometry> reflexTests)
        {
            var list = new List<double>();
            // Collects the first-trace intensity of every test for the given ear; for intensities
            // 90, 100, 90, 85 the result is 85, 90, 100.
            var Reflexes = GetReflexesForType(type, reflexTests);
            foreach (var logReflex in Reflexes)
            {
                var value = logReflex.Reflexes?.ToList()?[0].Traces?.ToList()?[0].Intensity.Value;
                if (value.HasValue)
                {
                    Equals(value, Convert.ToDouble(0));
                }
                if (!list.Contains(Convert.ToDouble(value)))
                {
                    list.Add(Convert.ToDouble(value));
                }                
            }
            // Ascending order puts the highest level last, which GetLastReflexTest relies on.
            list.Sort();
            return list;
        }

        /// <summary>
        /// Keeps, in input order, the tests whose first reflex has the stimulus ear status
        /// converted from stimulusEar.
        /// </summary>
        public static List<ReflexGrowthTympanometry> GetReflexesForType(StimulusEar stimulusEar, List<ReflexGrowthTympanometry> reflexTests)
        {
            var reflexes = new List<ReflexGrowthTympanometry>();
            var earSide = GetStimulusEarStatus(stimulusEar, StimulusType.None);
            foreach (var reflex in reflexTests)
            {
                if (Equals(reflex.Reflexes?.ToArray()?[0]?.StimulusEarStatus, earSide))
                {
                    reflexes.Add(reflex);
                }
            }
            return reflexes;
        }

        private static ReflexThresholdTympanometry GetLastReflexTest(short freq, StimulusEar stimulusEar, List<ReflexGrowthTympanometry> reflexTests)
        {
            // Needs at least one reflex test for this ear; with none the list is empty and
            // indexing at Count - 1 throws.
            var levelUsed = ReflexLevelsUsed(stimulusEar, reflexTests);
            // The highest level is truncated to short before the lookup, so levels 85, 90, 100
            // select 100.
            var lastReflexTest = (short)levelUsed[levelUsed.Count - 1];

            return GetReflexTest(freq, lastReflexTest, stimulusEar, reflexTests);
        }

        /// <summary>
        /// Fills the caller's PressureArrayTemp with NO_OF_MEASUREMENT_STEPS evenly spaced
        /// pressures, then converts TympNumberOfSamplesStored samples, starting at TympStartOffset,
        /// into curves relative to the reference vector.
        /// </summary>
        private static ComplCrv[] CreateComplCrv(short NominalSweepStartPressure, short NominalSweepEndPressure, ushort TympNumberOfSamplesStored, short[] PressureArrayTemp, ImmittanceVector[] TympArrayTemp,
          ushort TympStartOffset, ImmittanceVector reference, BaselineMode BaselineModeUsed)
        {
            // Float division keeps fractional steps; for example a sweep from -400 to 200 over 100
            // steps gives an increment of 6.
            var pressureIncrement = ((NominalSweepEndPressure - NominalSweepStartPressure) / (float)NO_OF_MEASUREMENT_STEPS); //create the x-axis, which goes from the start to the end pressure in 100 even increments
            float numberForArray = NominalSweepStartPressure;
            for (int i = 0; i < NO_OF_MEASUREMENT_STEPS; i++)
            {
                // The running float is truncated toward zero on each store, so the -400, -394,
                // -388 sequence is exact, while a fractional increment such as 2.5 stores the
                // truncated values.
                PressureArrayTemp[i] = (short)numberForArray;
                numberForArray = numberForArray + pressureIncrement;
            }
            var Admit = new short[TympNumberOfSamplesStored];
            var Ymit = new short[TympNumberOfSamplesStored];
            var PArray = new short[TympNumberOfSamplesStored];
            var Conduct = new short[TympNumberOfSamplesStored];
            // With zero stored samples the pressure array is still filled, but null is returned
            // instead of curves.
            if (TympNumberOfSamplesStored > 0)
            {
                for (int i = 0; i < TympNumberOfSamplesStored; i++)
                {  //set up for converting from double to short
                    // Sample i reads TympArrayTemp at i + TympStartOffset, so that array must hold
                    // at least offset plus count entries.
                    var val = TympArrayTemp[i + TympStartOffset].SubtractVectors(reference, BaselineModeUsed);
                    // Adding 0.5 and then truncating maps 2.6 to 3 and 2.4 to 2, while -3.7
                    // becomes -3.
                    Admit[i] = (short)(val.V + 0.5);  //+ 0.5 to round to the nearest number when converting to short
                    // V feeds the admittance array, X the Ymit array and Y the conductance array.
                    Ymit[i] = (short)(val.X + 0.5);
                    Conduct[i] = (short)(val.Y + 0.5);
                }

                // Copying pressures from the same offset makes PArray[i] the pressure at which
                // sample i was measured.
                Array.Copy(PressureArrayTemp, TympStartOffset, PArray, 0,
                  TympNumberOfSamplesStored); //this adjusts for the starting point of the data
                // Curves come back in the order admittance, conductance, Ymit, and all three share
                // the same PArray instance.
                return new ComplCrv[3] { new ComplCrv(Admit, PArray, (int)TympNumberOfSamplesStored), new ComplCrv(Conduct, PArray, (int)TympNumberOfSamplesStored), new ComplCrv(Ymit, PArray, (int)TympNumberOfSamplesStored) };
            }
            return null;
        }

    } //end class
}

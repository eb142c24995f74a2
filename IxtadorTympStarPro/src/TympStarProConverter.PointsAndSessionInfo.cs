/*
 * Turns text fields from the instrument's XML records into domain objects, including tympanometry
 * peaks, curve and decay points, patulous, latency, reflex and perforated-ear pressure points.
 * Point lists arrive as semicolon-separated entries whose fields are comma-separated. Each
 * single-point parser returns null as soon as a required field fails to parse, while the latency
 * parser skips bad entries and keeps going. The remaining helpers derive axis tick spacing and
 * start values, read the session comments and patient identity from the client record, and round a
 * curve's last x value up to a 15-second time base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;
using TestDirection = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestDirection;
using ClinicalSessionInfo = ValbeLia.IxtadorCore.Domain.ModelEntities.ClinicalSessionInfo;
using TympanometryPeak = ValbeLia.IxtadorTympanometry.Domain.ModelEntities.TympanometryPeak;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public partial class TympStarProConverter
    {
        #region Helper Methods

        private static IEnumerable<string> ConvertPointsToList(string data)
        {
            // Null or empty input gives an empty list, so callers can enumerate without a null
            // check.
            if (string.IsNullOrEmpty(data)) 
                return new List<string>();

            return data.Split(';').ToList();
        }

        private static TestDirection ToTestDirection(string testDirectionStr)
        {
            // The comparison is exact and case-sensitive against the enum member names, and any
            // other text, including null, throws.
            if (Equals(testDirectionStr, TestDirection.NegativeToPositive.ToString()))
                return TestDirection.NegativeToPositive;

            if (Equals(testDirectionStr, TestDirection.PositiveToNegative.ToString()))
                return TestDirection.PositiveToNegative;

            throw new ArgumentOutOfRangeException();
        }

        private static TympanometryPeak ToPeakPoint(Two_Zero.TympanometryPeak peak)
        {
            #region Value

            // Semicolons are trimmed from both ends before splitting, so "-35,0.62,0.8;" still
            // yields three fields.
            string[] points = peak.Value.Trim(';').Split(',');
            // At least three fields are needed because the third field is read below.
            if (points.Count() <= 2)
                return null;

            var peakStatus = GetAdmittanceStatus(peak.Admittance);

            double dValue;

            if (!ParseUtil.TryParseDouble(points[0], out dValue)) return null;
            var x = dValue;

            if (!ParseUtil.TryParseDouble(points[1], out dValue)) return null;
            var y = dValue;

            if (!ParseUtil.TryParseDouble(points[2], out dValue)) return null;
            var singleValue = dValue;

            // The cast truncates toward zero, so an x of -35.6 becomes a pressure of -35.
            return new TympanometryPeak(peakStatus, new Pressure((int)x), y, singleValue);

            #endregion
        }

        private static XyPair ToXyPair(string pointCsv)
        {
            #region TestDirectionsNode - Points 

            string[] points = pointCsv.Split(',');

            double value;

            if (!ParseUtil.TryParseDouble(points[0], out value)) return null;
            double x = value;

            if (!ParseUtil.TryParseDouble(points[1], out value)) return null;
            double y = value;

            // The third value is optional; if it is missing or does not parse, z becomes NaN
            // instead of the whole point failing.
            if (points.Count() >= 3 && ParseUtil.TryParseDouble(points[2], out value))
            {
                double z = value;
                return new XyPair(x, y, z);
            }

            return new XyPair(x, y, double.NaN);

            #endregion
        }

        private static XyPair ToDecayPoint(string pointCsv)
        {
            #region TestDirectionsNode - Decays 

            string[] points = pointCsv.Split(',');

            double value;

            // calculate x number in seconds
            if (!ParseUtil.TryParseDouble(points[0], out value)) return null;
            // The raw value is in milliseconds, so 2500 becomes 2.5 seconds.
            double x = (value / 1000.0);

            if (!ParseUtil.TryParseDouble(points[1], out value)) return null;
            double y = value;

            return new XyPair(x, y);

            #endregion
        }

        private static PatulousPoint ToPatulousPoint(string csvPoint)
        {
            #region Patulous - Waveform

            string[] points = csvPoint.Split(',');

            double value;

            if (!ParseUtil.TryParseDouble(points[0], out value)) return null;
            // Milliseconds are converted to seconds here as in the decay parser, so 1250 becomes
            // 1.25.
            double time = value / 1000.0;

            if (!ParseUtil.TryParseDouble(points[1], out value)) return null;
            double p0 = value;

            if (!ParseUtil.TryParseDouble(points[2], out value)) return null;
            double p1 = value;

            // Four fields are read in a fixed order of time, p0, p1 and y, and any extra fields
            // are ignored.
            if (!ParseUtil.TryParseDouble(points[3], out value)) return null;
            double y = value;

            return new PatulousPoint(time, p0, p1, y);

            #endregion
        }

        private static IEnumerable<XyPair> ToLatencyPoint(string pointsCsv)
        {
            #region Contralateral/Ipsilateral - LatencyPoints

            // Points are normally in csv, but are more than likely not to conform, so we need to craft a parser

            /* raw data
            * We will need to scan the points string, and keep in mind that the individual points, within the string,
            * are delineated by commas:
            STArray["Contra"] = "1606,-0.70007,6.267,14.56;2532,-0.70275,6.264,18.19;2994,..."
             */
            var allArrayPointStrings = ConvertPointsToList(pointsCsv);

            // for each well formed point, yield the next coordinate pair
            foreach (var pointArrayString in allArrayPointStrings)
            {
                int xInt;
                double yDouble, zSingle;

                // The limit of 4 keeps everything after the third comma in the last element, and
                // only the first three parts are used, so "1606,-0.70007,6.267,14.56" yields
                // (1606, -0.70007, 6.267).
                var commaParts = pointArrayString.Split(new[] { ',' }, 4);
                // X must parse as an integer; an entry with a fractional x, or a y or z that fails
                // to parse, is dropped and the loop moves on. Because this is an iterator, the
                // parsing runs only when the result is enumerated.
                if (ParseUtil.TryParseInt(commaParts[0], out xInt)
                    && ParseUtil.TryParseDouble(commaParts[1], out yDouble)
                    && ParseUtil.TryParseDouble(commaParts[2], out zSingle))
                {
                    yield return new XyPair(xInt, yDouble, zSingle);
                }
            }

            #endregion
        }

        private static ReflexPoint ToReflexPoint(string pointCsv)
        {
            #region Reflex - Points

            string[] points = pointCsv.Trim(';').Split(',');
            var reflexPoint = new ReflexPoint();

            // Four fields are required: time, impedance, phase and stimulus level.
            if (points.Count() <= 3)
                return null;

            double value;

            if (!ParseUtil.TryParseDouble(points[0], out value)) return null;
            // The time is truncated to whole milliseconds, so 12.9 becomes 12.
            Millisecond time = new Millisecond((int) value);
            reflexPoint.Time = time;

            if (!ParseUtil.TryParseDouble(points[1], out value)) return null;
            reflexPoint.Impedance = value;

            if (!ParseUtil.TryParseDouble(points[2], out value)) return null;
            reflexPoint.Phase = value;

            if (!ParseUtil.TryParseDouble(points[3], out value)) return null;
            reflexPoint.StimulusLevel = value;

            return reflexPoint;

            #endregion
        }

        private static EtfPerforatedPoint ToEtfPerforatedPoint(string pointCsv)
        {
            var points = pointCsv.Trim(';').Split(',');
            var etfPoint = new EtfPerforatedPoint();

            // Only time and pressure are read, so two fields are enough and any extra ones are
            // ignored.
            if (points.Count() < 2)
                return null;

            //time
            if (!ParseUtil.TryParseInt(points[0], out var timeInt)) return null;
            etfPoint.Time = new Millisecond(timeInt);
            //pressure
            if (!ParseUtil.TryParseInt(points[1], out var pressureInt)) return null;
            etfPoint.Pressure = new Pressure(pressureInt);

            return etfPoint;
        }

        private static double ToTickInterval(string positionValuesString)
        {
            double interval = double.NaN;
            var tickValues = positionValuesString.Split(',');
            // One value is not enough for a spacing, so the result stays NaN.
            if (tickValues.Count() > 1)
            {
                var upperValue = Math.Abs(ParseUtil.TryParseDouble(tickValues[0]));
                var lowerValue = Math.Abs(ParseUtil.TryParseDouble(tickValues[1]));
                // The spacing is the difference of the two magnitudes, so "-200,-100" gives 200 -
                // 100 = 100.
                interval = upperValue > lowerValue ? upperValue - lowerValue : lowerValue - upperValue;
            }

            return interval;
        }

        private static double ToFirstTick(string positionValuesString)
        {
            List<double> tickValues = new List<double>();
            tickValues.AddRange(positionValuesString.Split(',')
                .Select(valString => ParseUtil.TryParseDouble(valString)));

            // After sorting ascending, the first element is the smallest value, so "100,-200,0"
            // gives -200.
            tickValues.Sort();
            return tickValues.Count >= 1 ? tickValues.First() : double.NaN;
        }

        #endregion
        #region Find Extensions

        #region Client

        public static ClinicalSessionInfo FindSessionInfo(Two_Zero.Client client)
        {
            var clinicalSessionInfo = new ClinicalSessionInfo();

            // Any missing link among client, session and report gives empty comments, and an
            // object is returned even when the client is null.
            clinicalSessionInfo.Comments = client != null && client.Session != null && client.Session.Report != null ?
                client.Session.Report.Trim() : string.Empty;

                return clinicalSessionInfo;
        }

        public static IPatientDemographics FindPatientDemographics(Two_Zero.Client client)
        {
            // Unlike the session lookup, a null client gives no demographics object at all.
            if (client == null)
                return null;

            ShortText shortId = new ShortText(client.Id);
            ShortText shortLastName = new ShortText(client.LastName);
            ShortText shortFirstName = new ShortText(client.FirstName);

            var gender = GetGender(client.Gender);

            return new PatientDemographics
            {
                EntityId = new Guid(client.Guid),
                Birthdate = client.DateOfBirth,
                LastName = shortLastName,
                FirstName = shortFirstName,
                Identifier = shortId,
                Gender = gender
            };
        }

        #endregion


        #endregion

        #region Protected Methods

        protected static Millisecond CalculateTimeBase(double lastX)
        {
            // Short curves get a minimum time base of 15000 ms. Each comparison is strict, so a
            // value of exactly 15000 falls through to 30000.
            if (lastX < 15000)
                return new Millisecond(15000);

            if (lastX < 30000)
                return new Millisecond(30000);

            if (lastX < 45000)
                return new Millisecond(45000);

            if (lastX < 60000)
                return new Millisecond(60000);

            // From 60000 up, the value is rounded up to the next multiple of 15000 above it, so
            // 70000 gives (4 + 1) * 15000 = 75000 and 60000 itself also gives 75000.
            return new Millisecond(((int)(lastX / 15000) + 1) * 15000);
        }
        #endregion
    }
}

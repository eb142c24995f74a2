/*
 * Builds one row of a screening table: a frequency, plus each ear's response turned into display
 * text. The frequency comes from the left ear's data. If there is no left data, it uses the
 * default screening frequency. Each ear's raw response string is matched against the known
 * response monikers. A match on Yes or No becomes the localized yes or no text. Anything else
 * becomes the unknown response's name.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.ScreeningViews
{
    using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
    using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuiteCore.Properties;
    using System;
    using System.Globalization;
    using System.Linq;

    public class ScreeningFrequencyResponseTableData
    {
        public ScreeningFrequencyResponseTableData(IScreeningData leftScreeningData, IScreeningData rightScreeningData)
        {
            // Only the left data supplies the frequency, so the right data's frequency is never
            // read.
            Frequency = leftScreeningData?.Frequency ?? ScreeningDataFrequency.DefaultValue.Value;
            LeftEarResponse = ConvertResponse(leftScreeningData?.Response);
            RightEarResponse = ConvertResponse(rightScreeningData?.Response);
        }

        /// <summary>
        /// A null or whitespace response, an unmatched response, and a matched value other than Yes
        /// or No all return ScreeningDataResponse.Unknown.ToString().
        /// </summary>
        private static string ConvertResponse(string screeningResponse)
        {
            var screeningResponseDefault = ScreeningDataResponse.Unknown.ToString();

            if (String.IsNullOrWhiteSpace(screeningResponse))
                return screeningResponseDefault;

            // The comparison ignores letter case and uses the invariant culture, and the first
            // matching value is used.
            var screeningDataResponse = Enumeration<ScreeningDataResponse>.Values
                .Where(screeningDataResponse => String.Compare(screeningDataResponse.Moniker, screeningResponse, true, CultureInfo.InvariantCulture) == 0)
                .FirstOrDefault();

            if (screeningDataResponse == null)
                return screeningResponseDefault;

            if (screeningDataResponse.Equals(ScreeningDataResponse.Yes))
                screeningResponseDefault = Resources.Yes;
            if (screeningDataResponse.Equals(ScreeningDataResponse.No))
                screeningResponseDefault = Resources.No;

            return screeningResponseDefault;
        }

        public int Frequency { get; }
        public string LeftEarResponse { get; }
        public string RightEarResponse { get; }
    }
}

using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.SyriTra.Properties;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.ScreeningViews
{
    /// <summary>
    /// ScreeningAudiometryClassificationData
    /// </summary>
    public class ScreeningAudiometryClassificationData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScreeningAudiometryClassificationData" /> class.
        /// </summary>
        /// <param name="amtasScreeningResult">The amtasScreeningResult.</param>
        public ScreeningAudiometryClassificationData(IScreeningResult amtasScreeningResult)
        {
            // Defaults are set first so a null result, or a result missing a part, still gives a
            // usable ear and an empty report.
            this.EarSide = Enumeration<Ear>.DefaultValue;
            this.ScreeningReport = string.Empty;

            if (amtasScreeningResult == null)
            {
                return;
            }
            // A result with no ear keeps the default ear rather than null.
            if (amtasScreeningResult.EarSide != null)
            {
                this.EarSide = amtasScreeningResult.EarSide;
            }

            // Convert the report phrases back to the titles that should be shown.
            if (amtasScreeningResult.ScreeningReport != null)
            {
                if (amtasScreeningResult.ScreeningReport.Equals(Resources.WithinPhrase))
                {
                    this.ScreeningReport = Resources.WithinNormalTitlePhrase;
                }
                else if (amtasScreeningResult.ScreeningReport.Equals(Resources.OutsidePhrase))
                {
                    this.ScreeningReport = Resources.OutsideNormalTitlePhrase;
                }
                else
                {
                    // A report that matches neither known phrase is shown exactly as given.
                    this.ScreeningReport = amtasScreeningResult.ScreeningReport;
                }
            }
        }

        /// <summary>
        /// Gets or sets the EarSide.
        /// </summary>
        /// <value>The EarSide.</value>
        public Ear EarSide { get; set; }

        /// <summary>
        /// Gets or sets the Screening report.
        /// </summary>
        /// <value>The Screening report.</value>
        public string ScreeningReport { get; set; }
    }
}

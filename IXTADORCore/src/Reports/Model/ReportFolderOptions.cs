/*
 * Defines the two report-folder choices, prompting to browse or using a predefined folder, as a
 * fixed set of Enumeration instances with Browse as the default.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Properties;
#pragma warning disable 1591

namespace ValbeLia.IxtadorCore.Reports.Model
{
    public class ReportFolderOptions : Enumeration<ReportFolderOptions>
    {
        #region Enumerations

        public static readonly ReportFolderOptions Browse;
        public static readonly ReportFolderOptions Defined;

        /// <summary>
        /// Both instances are created before DefaultValue is assigned, so Browse is not null when
        /// it becomes the default.
        /// </summary>
        static ReportFolderOptions()
        {
            Browse = new ReportFolderOptions("Browse", Resources.PromptForSavePhrase);
            // The moniker is "Predefined", not the field name Defined.
            Defined = new ReportFolderOptions("Predefined", Resources.PredefinedPhrase);
            DefaultValue = Browse;
        }

        #endregion

        /// <summary>
        /// The private constructor leaves the two static fields as the only instances.
        /// </summary>
        private ReportFolderOptions(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {

        }
    }
}

/*
 * Provides the tympanometry report category, exported through MEF as an IReportComponentCategory
 * and also reachable through a static Instance property that builds it on first use.
 */
using System.ComponentModel.Composition;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.SyteRio.Properties;

namespace ValbeLia.SyteRio
{
    /// <summary>Report Category for Tympanometry</summary>
    [Export(typeof(IReportComponentCategory))]
    public class TympanometryReportCategory : Category
    {
        #region Constructor

        /// <summary>Creates the new instance of the TympanometryReportCategory</summary>
        private TympanometryReportCategory()
        {
            // The display name is read from the project resources when the instance is
            // constructed, and DisplayOrder is fixed at 3.
            Name = Resources.TympanometryPhrase;
            DisplayOrder = 3;
        }

        #endregion Constructor

        #region Public Members

        /// <summary>This single instance. Created on demand</summary>
        public static TympanometryReportCategory Instance
        {
            get
            {
                // On the first read the field is null, so one instance is created; later reads
                // return that same object.
                instance = instance ?? new TympanometryReportCategory();
                return instance;
            }
        }

        #endregion Public Members

        #region Private Members

        /// <summary>Private member</summary>
        private static TympanometryReportCategory instance;

        #endregion Private Members
    }
}

/*
 * Supplies one shared report category, created on first access, named from a resource phrase and
 * given display order 1. The private constructor forces all access through Instance.
 */
using ValbeLia.IxtadorCoreReporting.Model;

namespace ValbeLia.ElreBex
{
    public class GeneralReportCategory : Category
    {
        private static GeneralReportCategory instance;

        public static GeneralReportCategory Instance
        {
            get
            {
                instance = instance ?? new GeneralReportCategory();
                return instance;
            }
        }

        private GeneralReportCategory()
        {
            Name = Properties.Resources.GeneralPhrase;
            DisplayOrder = 1;
        }
    }
}

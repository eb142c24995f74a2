/*
 * Four read-write Option values: examiner name, examiner license, signoff and date. These are
 * plain Option, unlike the OrderedOption used by the facility, patient and user-defined option
 * sets.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public interface IApprovalBlockOptions
    {
        Option ExaminerName
        {
            get;
            set;
        }

        Option ExaminerLicense
        {
            get;
            set;
        }

        Option Signoff
        {
            get;
            set;
        }

        Option Date
        {
            get;
            set;
        }
    }
}

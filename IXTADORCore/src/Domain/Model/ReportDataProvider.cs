/*
 * Keeps four plain fields for report output, and each setter raises a property-changed notice so
 * bound views refresh.
 */
using System;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    /// Holds page numbers, time and settings for report headers. Each setter raises a change event
    /// even when the value is the same.
    /// </summary>
    public class ReportDataProvider : NotifyPropertyChanged, IReportDataProvider
    {
        private string page;
        private string totalPages;
        /// <summary>
        /// Until it is set, this holds default(DateTime).
        /// </summary>
        private DateTime reportGenerationTime;
        /// <summary>
        /// Null until a configuration is assigned, and the getter makes no null check.
        /// </summary>
        private IReportConfiguration reportConfiguration;

        /// <summary>
        /// Page and TotalPages are held as text, so any string, including null, is accepted without
        /// a numeric check.
        /// </summary>
        public string Page
        {
            get { return this.page; }
            set
            {
                this.page = value;
                // The name is a literal string, so renaming the property also means changing this
                // text, or bindings stop updating.
                this.RaisePropertyChangedEvent("Page");
            }
        }

        public string TotalPages
        {
            get { return this.totalPages; }
            set
            {
                this.totalPages = value;
                this.RaisePropertyChangedEvent("TotalPages");
            }
        }

        public DateTime ReportGenerationTime
        {
            get { return this.reportGenerationTime; }
            set
            {
                this.reportGenerationTime = value;
                this.RaisePropertyChangedEvent("ReportGenerationTime");
            }
        }

        public IReportConfiguration ReportConfiguration
        {
            get { return this.reportConfiguration; }
            set
            {
                this.reportConfiguration = value;
                this.RaisePropertyChangedEvent("ReportConfiguration");
            }
        }
    }
}

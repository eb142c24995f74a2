/*
 * Declares the per-report values a report binds to: its configuration, page text, total page text
 * and generation time.
 */
using System;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Configurations;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public interface IReportDataProvider : INotifyPropertyChanged
    {

        IReportConfiguration ReportConfiguration { get; set; }

        string Page { get; set; }
        string TotalPages { get; set; }
        DateTime ReportGenerationTime { get; set; }
    }
}

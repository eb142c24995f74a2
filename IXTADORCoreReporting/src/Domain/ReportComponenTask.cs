/*
 * Pairs a display label with an Action to run for a report component.
 */
using System;
namespace ValbeLia.IxtadorCoreReporting.Domain
{
    public class ReportComponenTask : ValbeLia.IxtadorCore.Interfaces.IReportComponentTask
    {
        public String Label { get; set; }
        public Action Task { get; set; }
    }
}

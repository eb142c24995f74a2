/*
 * Declares ChartZLevels, which numbers MainTrace, Cover and StartLine from 0 to 2, and the
 * contract for a placed template component: its report component, configuration, position, size,
 * rotation, stacking order, lock and border flags, plus disposal.
 */
using System;
using System.Windows;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;

namespace ValbeLia.IxtadorCoreReporting.Source.Interfaces
{
    public enum ChartZLevels
    {
        MainTrace = 0,
        Cover = 1,
        StartLine = 2
    }

    public interface ITemplateComponent : IDisposable
    {
        IReportComponent ReportComponent { get; set; }
        TemplateComponentConfiguration Configuration { get; set; }
        Point Position { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        double RotationAngle { get; set; }
        double ZIndex { get; set; }
        bool IsLocked { get; set; }
        bool DisplayBorder { get; set; }
    }
}

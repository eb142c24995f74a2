/*
 * Declares what report code reads and writes: the logo and paper, body and header text styles,
 * output file format, naming and folder, and graph options, with Save to persist them and property
 * change events for listeners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Printing;
using ValbeLia.IxtadorCore.Reports.Model;

namespace ValbeLia.IxtadorCore.Configurations
{
    /// <summary>
    /// Report layout, text style and file output settings, serialized and disposable, also carrying
    /// the audiometry graph settings.
    /// </summary>
    public interface IReportConfiguration : INotifyPropertyChanged, ISerializable, IAudiometryConfigurationBase, IDisposable
    {
        string LogoPath { get; set; }
        PaperSize PaperSize { get; set; }
        /// <summary>
        /// Body text style; the ReportHeader members hold the same six settings (font, size,
        /// alignment, bold, italic, underline) separately for headers.
        /// </summary>
        string ReportFont { get; set; }
        double ReportFontSize { get; set; }
        bool ReportBold { get; set; }
        bool ReportItalic { get; set; }
        bool ReportUnderlined { get; set; }
        string ReportHeaderFont { get; set; }
        double ReportHeaderFontSize { get; set; }
        HorizontalAlignment ReportHorizontalAlignment { get; set; }
        bool ReportHeaderBold { get; set; }
        bool ReportHeaderItalic { get; set; }
        bool ReportHeaderUnderlined { get; set; }
        string ReportPath { get; set; }
        HorizontalAlignment ReportHeaderHorizontalAlignment { get; set; }
        /// <summary>
        /// Saved report files and the view and print path each have their own format setting.
        /// </summary>
        ReportFileFormats ReportFileFormat { get; set; }
        /// <summary>
        /// A file name is described by several name options, and its delimiter is chosen
        /// separately.
        /// </summary>
        IEnumerable<ReportFileNameOptions> ReportFileNameFormat { get; set; }
        ReportFileFormats ViewPrintReportFileFormat { get; set; }
        ReportFolderOptions ReportDefaultFolderOption { get; set; }
        ReportFileNameDelimiters ReportFileNameDelimiter { get; set; }
        /// <summary>
        /// Persists the current configuration.
        /// </summary>
        void Save();
        bool DisplayNormativeCurves { get; set; }
        ReflexPolarityOption AllegroReflexPolarityOption { get; set; }
    }
}

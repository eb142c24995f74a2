/*
 * Contract for one report template entry, with view, save and print commands and an Update from an
 * ITemplateInfo. ReportActionTypes names those three actions plus None.
 */
using System.ComponentModel;
using System.Windows.Input;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    public interface IReportTemplateViewModel
    {
        event PropertyChangedEventHandler PropertyChanged;

        TemplateInfo TemplateInfo { get; }

        bool IsDefault { get; }

	    ICommand ViewReportCommand { get; set; }

	    ICommand SaveReportCommand { get; set; }

	    ICommand PrintReportCommand { get; set; }

	    void Update(ITemplateInfo templateInfo);
    }

    /// <summary>
    /// None is 0, so an unset ReportActionTypes value means no action.
    /// </summary>
    public enum ReportActionTypes
    {
        None,
        View,
        Print,
        Save
    }
}

/*
 * Declares the template dialogs: naming a template, editing its configuration, asking about adding
 * a component to a new page, and showing errors.
 */
using ValbeLia.IxtadorCoreReporting.Model;

namespace ValbeLia.IxtadorCoreReporting.Services
{
    public interface ITemplateDialogService
    {
        bool ShowTemplateNameDialog(string currentName, out string templateName);
        void ShowTemplatePropertiesDialog(ITemplateConfiguration configuration);
        bool ShowAddComponentToNewPageDialog(bool isOverflow);
        void ShowTemplateError(string message);
    }
}

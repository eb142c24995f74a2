/*
 * Event payload naming the affected template and the collection change action.
 */
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorCoreReporting
{
    public class TemplateEventArgs : System.EventArgs
    {
        public ITemplateInfo TemplateInfo { get; set; }
        public System.ComponentModel.CollectionChangeAction Action { get; set; }
    }
}

/*
 * Holds the template category the user last browsed, as a settable property.
 */
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorCoreReporting.Services
{

    public class TemplateBrowserSettings : ITemplateBrowserSettings
    {
        public TemplateCategory LastBrowsedCategory { get; set; }
    }
}

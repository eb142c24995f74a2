/*
 * Declares the settings for one template component: whether a header shows and its text, header
 * and body text styles with flags to use defaults, label display, and dynamic or overflow layout,
 * each area paired with a Requires flag.
 */
using ValbeLia.IxtadorCore.Configurations;

namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
    public interface ITemplateComponentConfiguration
    {
        // Header settings
        bool DisplayHeader { get; set; }
        string Header { get; set; }
        bool UseHeaderTextDefaults { get; set; }
        TextSettings HeaderTextSettings { get; set; }

        // Content text settings
        bool UseTextDefaults { get; set; }
        TextSettings TextSettings { get; set; }

        // Other settings
        bool ShowLabels { get; set; }
        bool UseDynamicLayout { get; set; }
        bool UseOverflowLayout { get; set; }

        /// <summary>
        /// The Requires flags are settable like the options they pair with, so the contract itself
        /// does not fix which components need each option.
        /// </summary>
        bool RequiresTextConfiguration { get; set; }
        bool RequiresLabels { get; set; }
        bool RequiresHeader { get; set; }
        bool RequiresDynamicLayout { get; set; }
        bool RequiresOverflowLayout { get; set; }
    }
}

/*
 * Declares template-wide settings: header and body text styles with use-default flags, margin
 * settings, and a read-only ITemplateConfigurationDefaults holding default header and body styles.
 */
using System;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorCoreReporting.Model
{
    public interface ITemplateConfiguration : IDisposable
    {
        bool UseHeaderTextDefaults { get; set; }
        TextSettings HeaderTextSettings { get; set; }
        bool UseTextDefaults { get; set; }
        TextSettings TextSettings { get; set; }
        MarginSettings MarginSettings { get; set; }

        ITemplateConfigurationDefaults TemplateConfigurationDefaults { get; }
    }
}

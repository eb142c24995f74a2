/*
 * Bundles a template with its info record, makes the info's EntityId match the template's, and
 * disposes both together.
 */
using System;
using ValbeLia.IxtadorCoreReporting.Model;

namespace ValbeLia.IxtadorCoreReporting.Data
{
    public class ExportedTemplate : IDisposable
    {
        public TemplateInfo TemplateInfo { get; }
        public Template Template { get; }
        
        public ExportedTemplate(Template templateIn, TemplateInfo templateInfoIn)
        {
            // The template's EntityId wins, and the passed-in info object itself is changed, so
            // the caller's reference also sees the new id.
            if (templateIn.EntityId != templateInfoIn.EntityId)
            {
                templateInfoIn.EntityId = templateIn.EntityId;
            }

            Template = templateIn;
            TemplateInfo = templateInfoIn;
        }

        public void Dispose()
        {
            Template?.Dispose();
            TemplateInfo?.Dispose();
        }
    }
}

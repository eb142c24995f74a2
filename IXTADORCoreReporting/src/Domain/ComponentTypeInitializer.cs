/*
 * Carries the flags that say which parts a component type needs. Configuration, header, text
 * configuration and labels start true. The dynamic and overflow layout requirements and the use of
 * overflow layout start false. The constructor does not set UseDynamicLayout, so it keeps the bool
 * default of false.
 */
using ValbeLia.IxtadorCore.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCore.Logging;

namespace ValbeLia.IxtadorCoreReporting.Domain
{
    public class ComponentTypeInitializer
    {
        public ComponentTypeInitializer()
        {
            this.RequiresConfiguration = true;
            this.RequiresHeader = true;
            this.RequiresTextConfiguration = true;
            this.RequiresLabels = true;
            this.RequiresDynamicLayout = false;
            this.RequiresOverflowLayout = false;
            this.UseOverflowLayout = false;
        }
        public bool RequiresConfiguration { get; set; }
        public bool RequiresHeader { get; set; }
        public bool RequiresTextConfiguration { get; set; }
        public bool RequiresLabels { get; set; }
        public bool RequiresDynamicLayout { get; set; }
        public bool UseDynamicLayout { get; set; }
        public bool RequiresOverflowLayout { get; set; }
        public bool UseOverflowLayout { get; set; }
    }
}

/*
 * Declares a read-only contract that exposes an OtoscopyGraphConfiguration, the configuration type
 * that the otoscopy graph view model below is built from.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;

using ValbeLia.IxtadorOtoscopy.Views;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.IxtadorOtoscopy.Model.Components
{
    /// <summary>
    /// Implementers expose only a getter, so callers can read the graph configuration but cannot
    /// replace it through this interface.
    /// </summary>
    public interface IOtoscopyComponent
    {
        /// <summary>
        /// Get the configuration
        /// </summary>
        OtoscopyGraphConfiguration Configuration { get; }
    }
}

/*
 * Declares one small contract per report component kind. Each contract exposes only a read-only
 * Configuration of that kind's configuration type, so code can reach a component's settings
 * through the interface instead of the concrete class. ReflexTableComponent implements
 * IReflexTableComponent, and so does its private Initializer. That lets a value chooser read the
 * configuration through the same accessor, whether it comes from a template object or from a
 * deserializer.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry;

namespace ValbeLia.SyteRio.Model.Components
{
    // ReflexGraphComponent
    public interface IReflexGraphComponent
    {
        ReflexGraphConfiguration Configuration { get; }
    }

    // Dependent ReflexArltGraphComponent
    public interface IReflexArltGraphComponent
    {
        ReflexArltGraphConfiguration Configuration { get; }
    }

    // Dependent ReflexDecayGraphComponent
    public interface IReflexDecayGraphComponent
    {
        ReflexDecayGraphConfiguration Configuration { get; }
    }

    // Dependent ReflexTableComponent
    public interface IReflexTableComponent
    {
        ReflexTableConfiguration Configuration { get; }
    }

    // Dependent TympanometryGraphComponent
    public interface ITympanometryGraphComponent
    {
        TympanometryGraphConfiguration Configuration { get; }
    }

    // Dependent TympanometryTestInformationComponent
    public interface ITympanometryTestInformationComponent
    {
        TestInformationConfiguration Configuration { get; }
    }

    // Dependent WideBandWBTComponent
    public interface IWideBandWBTComponent
    {
        /// <summary>
        /// The WBT, user and absorbance interfaces all return WideBandGraphConfiguration, so only
        /// the interface type tells them apart and code picking a component by interface must test
        /// for the specific one.
        /// </summary>
        WideBandGraphConfiguration Configuration { get; }
    }

    // Dependent WideBandUserComponent
    public interface IWideBandUserComponent
    {
        WideBandGraphConfiguration Configuration { get; }
    }

    // Dependent WideBandAbsorbanceComponent
    public interface IWideBandAbsorbanceComponent
    {
        WideBandGraphConfiguration Configuration { get; }
    }

    // Dependent PatulousGraphComponent
    public interface IPatulousGraphComponent
    {
        /// <summary>
        /// Unlike most entries here, the patulous graph returns PatulousEtfConfiguration rather
        /// than a graph configuration type.
        /// </summary>
        PatulousEtfConfiguration Configuration { get; }
    }

    // Dependent MultiHzComponent
    public interface IMultiHzComponent
    {
        MultiHzTympanometryGraphConfiguration Configuration { get; }
    }

    // Dependent MultiHzDeltaComponent
    public interface IMultiHzDeltaComponent
    {
        MultiHzDeltaGraphConfiguration Configuration { get; }
    }

    // Dependent EtfIntactComponent
    public interface IEtfIntactComponent
    {
        EtfIntactConfiguration Configuration { get; }
    }

    // Dependent EtfPerforatedComponent
    public interface IEtfPerforatedComponent
    {
        EtfPerforatedConfiguration Configuration { get; }
    }
}

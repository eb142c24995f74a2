/*
 * Registers constructors for tympanometry, reflex, Eustachian tube function, screening and
 * wide-band report components, along with their configuration and option objects, under string
 * keys in the inherited ObjectFactory registry. The constructor calls Initialize, so every key is
 * added before the factory can be asked for anything. Each delegate forwards its single argument
 * unchanged to the constructor of the object it builds.
 */
using System.ComponentModel.Composition;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry;
using ValbeLia.SyteRio.Model.Components;

namespace ValbeLia.SyteRio;

/// <summary>
/// The MEF export lets composition find this class as one of the IObjectFactory implementations.
/// </summary>
[Export(typeof(IObjectFactory))]
public class TympanometryComponentObjectFactory : ObjectFactory
{
    /// <summary>
    /// Being private, the constructor can't be called with new from outside the class.
    /// </summary>
    private TympanometryComponentObjectFactory()
    {
        // Registration happens here rather than lazily, so the full key set is present as soon as
        // an instance exists.
        Initialize();
    }

    private void Initialize()
    {
        // Although named like a discard, the lambda parameter is used: it is the argument passed
        // through to each constructor.
        Add("TympanometryGraphComponent", _ => new TympanometryGraphComponent(_));
        Add("TympanometryGraphConfiguration", _ => new TympanometryGraphConfiguration(_));
        Add("TympanometryGraphOptions", _ => new TympanometryGraphOptions(_));

        Add("MultiHzComponent", _ => new MultiHzComponent(_));
        Add("MultiHzTympanometryGraphConfiguration", _ => new MultiHzTympanometryGraphConfiguration(_));
        Add("MultiHzDeltaComponent", _ => new MultiHzDeltaComponent(_));
        Add("MultiHzDeltaGraphConfiguration", _ => new MultiHzDeltaGraphConfiguration(_));
        Add("DeltaGraphOptions", _ => new DeltaGraphOptions(_));

        Add("ReflexTableComponent", _ => new ReflexTableComponent(_));
        Add("ReflexTableConfiguration", _ => new ReflexTableConfiguration(_));
        Add("ReflexOptions", _ => new ReflexOptions(_));

        Add("TympanometryTestInformationComponent", _ => new TympanometryTestInformationComponent(_));

        Add("EtfIntactComponent", _ => new EtfIntactComponent(_));
        Add("EtfIntactConfiguration", _ => new EtfIntactConfiguration(_));
        Add("IntactOptions", _ => new IntactOptions(_));

        Add("EtfPerforatedComponent", _ => new EtfPerforatedComponent(_));
        Add("EtfPerforatedConfiguration", _ => new EtfPerforatedConfiguration(_));
        Add("PerforatedOptions", _ => new PerforatedOptions(_));

        Add("ReflexDecayGraphComponent", _ => new ReflexDecayGraphComponent(_));
        Add("ReflexDecayGraphConfiguration", _ => new ReflexDecayGraphConfiguration(_));

        Add("ReflexArltGraphComponent", _ => new ReflexArltGraphComponent(_));
        Add("ReflexArltGraphConfiguration", _ => new ReflexArltGraphConfiguration(_));

        Add("ReflexGraphComponent", _ => new ReflexGraphComponent(_));
        Add("ReflexGraphConfiguration", _ => new ReflexGraphConfiguration(_));
        Add("ReflexGraphStimulusOptions", _ => new ReflexGraphStimulusOptions(_));

        Add("TympanometryScreeningComponent", _ => new TympanometryScreeningComponent(_));
        // The key and the class name differ here: "TympanometryScreeningConfiguration" builds a
        // ScreeningConfiguration, so lookups must use the key string.
        Add("TympanometryScreeningConfiguration", _ => new ScreeningConfiguration(_));
        Add("ScreeningGraphOptions", _ => new ScreeningGraphOptions(_));
        
        // This is a separate key from MultiHzTympanometryGraphConfiguration, and it builds a
        // different type.
        Add("MultiHzConfiguration", _ => new MultiHzConfiguration(_));
        Add("PatulousGraphComponent", _ => new PatulousGraphComponent(_));
        Add("PatulousEtfConfiguration", _ => new PatulousEtfConfiguration(_));

        // Only the graph component has configuration and options keys; the three wide-band
        // components after it are registered alone.
        Add("WideBandTympanometryGraphComponent", _ => new WideBandTympanometryGraphComponent(_));
        Add("WideBandGraphConfiguration", _ => new WideBandGraphConfiguration(_));
        Add("WideBandGraphOptions", _ => new WideBandGraphOptions(_));
        Add("WideBandUserComponent", _ => new WideBandUserComponent(_));
        Add("WideBandWBTComponent", _ => new WideBandWBTComponent(_));
        Add("WideBandAbsorbanceComponent", _ => new WideBandAbsorbanceComponent(_));
    }
}

/*
 * Builds one shared ObjectFactory that maps string keys to constructors for tympanometry model
 * entities, with each lambda passing the object source it receives, d, straight to the matching
 * constructor. The factory is created and filled inside the nested class's static constructor, so
 * registration runs once, when Instance is first read, and every caller then gets the same filled
 * factory. Callers reach it only through the IObjectFactory interface.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorTympanometry.Domain
{
    public class TympanometryObjectFactory
    {
        /// <summary>
        /// Typed as IObjectFactory, so callers going through Instance cannot reach the concrete
        /// ObjectFactory's Add method.
        /// </summary>
        public static IObjectFactory Instance => SingletonHelper.instance;

        /// <summary>
        /// Nesting delays building until Instance is first read, because the runtime runs this
        /// static constructor once, before the instance field is used.
        /// </summary>
        private static class SingletonHelper
        {
            internal static readonly ObjectFactory instance;

            static SingletonHelper()
            {
                // The factory must exist before any Add call, and every key below is registered
                // before Instance first returns it.
                instance = new ObjectFactory();
                instance.Add("XyPair", d => new XyPair(d));
                // "PeakPoint" uses the XyPair constructor, so both this key and "XyPair" yield
                // XyPair objects.
                instance.Add("PeakPoint", d => new XyPair(d));
                instance.Add("LatencyArgument", d => new LatencyArgument(d));
                instance.Add("LatencyResult", d => new LatencyResult(d));
                instance.Add("CalculatedLatencyResult", d => new CalculatedLatencyResult(d));
                instance.Add("ScaleRange", d => new ScaleRange(d));
                instance.Add("Trace", d => new Trace(d));
                instance.Add("TympanometryPeak", d => new TympanometryPeak(d));
                // The key and the built class differ: "DiagnosticTest" yields
                // DiagnosticTympanometry, so lookups must use the key string as written here
                // rather than the class name.
                instance.Add("DiagnosticTest", d => new DiagnosticTympanometry(d));
                instance.Add("EtfIntactTest", d => new EtfIntactTympanometry(d));
                instance.Add("ReflexThresholdTympanometry", d => new ReflexThresholdTympanometry(d));
                instance.Add("ReflexGrowthTympanometry", d => new ReflexGrowthTympanometry(d));
                // "ReflexDecayTympanometry" yields DecayTympanometry, the type
                // Util.GetAmplitudeLabel checks to choose the Decay label.
                instance.Add("ReflexDecayTympanometry", d => new DecayTympanometry(d));
                instance.Add("ArltTympanometry", d => new ArltTympanometry(d));
                instance.Add("EtfPerforatedTympanometry", d => new EtfPerforatedTympanometry(d));
                instance.Add("ScreeningTympanometry", d => new ScreeningTympanometry(d));
                // "ScreeningReflexData" yields ScreenerReflexData, whose name differs from the
                // key.
                instance.Add("ScreeningReflexData", d => new ScreenerReflexData(d));
                instance.Add("EtfPatulousTympanometry", d => new EtfPatulousTympanometry(d));
                instance.Add("EtfPatulousData", d => new EtfPatulousData(d));
                instance.Add("PatulousPoint", d => new PatulousPoint(d));
                instance.Add("PatulousTestConditionType", d => new PatulousTestConditionType(d));
                instance.Add("TympanometrySessionInfo", d => new TympanometrySessionInfo(d));
                // "Line" yields DiagnosticLine, the type that the Util peak pressure and
                // compliance formatters take.
                instance.Add("Line", d => new DiagnosticLine(d));
                // The key is spelled "EftShift" while the class is EtfShift, and lookups must
                // match the key exactly.
                instance.Add("EftShift", d => new EtfShift(d));

                instance.Add("MultiHzTympanometry", d => new MultiHzTympanometry(d));
                instance.Add("MultiHzStandardTympanometry", d => new MultiHzStandardTympanometry(d));
                instance.Add("MultiHzResonanceTympanometry", d => new MultiHzResonanceTympanometry(d));
                instance.Add("MultiHzDelta", d => new MultiHzDelta(d));
                instance.Add("MultiHzRawTympanometry", d => new MultiHzRawTympanometry(d));

                instance.Add("WideBandTympanometry", d => new WideBandTympanometry(d));
                instance.Add("WbtAveragePeak", d => new WbtAveragePeak(d));
                instance.Add("WBCustomFreqAvg", d => new WBCustomFreqAvg(d));
                instance.Add("WBAbsData", d => new WBAbsData(d));
                instance.Add("WBAsorbanceData", d => new WBAsorbanceData(d));
                instance.Add("WBUserTab", d => new WBUserTab(d));
                instance.Add("WBDiffData", d => new WBDiffData(d));
                instance.Add("WBNorm", d => new WBNorm(d));
                instance.Add("WideBandStandardTympanometry", d => new WideBandStandardTympanometry(d));
                instance.Add("WideBandGraphLine", objectSource => new WideBandGraphLine(objectSource));
                instance.Add("WBClientAge", objectSource => new WBClientAge(objectSource));
            }
        }
    }
}

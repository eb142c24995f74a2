/*
 * Builds one shared object factory that maps type names to constructors, so that stored data can
 * be rebuilt as the matching domain objects. Each registration pairs a name with a delegate that
 * turns an object source into an instance, and several whole sub-factories are merged in as well.
 * The registrations run once, in a static constructor, the first time Instance is read. Callers
 * only ever see the finished factory through IObjectFactory.
 */
using ValbeLia.GaldaLin.Domain;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorOAEScreener;
using ValbeLia.IxtadorOtoscopy.Domain;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    public class SuiteObjectFactory
    {
        #region Singleton
        /// <summary>
        /// Reading Instance is what triggers SingletonHelper's static constructor. Because the
        /// runtime runs that constructor once, before the field is first used, every caller gets
        /// the same, fully populated factory.
        /// </summary>
        public static IObjectFactory Instance => SingletonHelper.theInstance;
        private static class SingletonHelper
        {
            /// <summary>
            /// The field initializer runs before the static constructor body, so theInstance
            /// already exists when the Add calls below run against it.
            /// </summary>
            internal readonly static ObjectFactory theInstance = new ObjectFactory();
            static SingletonHelper()
            {
                // Each Add gives a generic type, the name to look up and a delegate that builds
                // the object from the object source handed to the factory.
                theInstance.Add<HearingLossBoundary>(
                    "HearingLossBoundary",
                    objectSource => new HearingLossBoundary(objectSource)
                    );
                theInstance.Add<SpeechBananaPoint>(
                    "SpeechBananaPoint",
                    objectSource => new SpeechBananaPoint(objectSource)
                    );
                theInstance.Add<PhonemePoint>(
                    "PhonemePoint",
                    objectSource => new PhonemePoint(objectSource)
                    );
                // Two names lead to the same SuiteSession constructor, so data saved under either
                // "Session" or "SuiteSession" becomes a SuiteSession.
                theInstance.Add<SuiteSession>(
                    "Session",
                    objectSource => new SuiteSession(objectSource)
                    );
                theInstance.Add<SuiteSession>(
                    "SuiteSession",
                    objectSource => new SuiteSession(objectSource)
                    );
                theInstance.Add<SpiritIIAudData>(
                    "SpiritIIAudData",
                    objectSource => new SpiritIIAudData(objectSource)
                    );
                // The next, uncommented registration maps the older "SoundAudiometry" name to this
                // same type. Its delegate first builds a GaldaLin SoundAudiometry from the source,
                // then wraps it in a SuiteSoundAudiometry with false as the second argument.
                theInstance.Add<SuiteSoundAudiometry>(
                    "SuiteSoundAudiometry",
                    objectSource => new SuiteSoundAudiometry(objectSource)
                    );
                //VWinTouch Save format compatability
                theInstance.Add<SuiteSoundAudiometry>(
                    "SoundAudiometry",
                    objectSource => new SuiteSoundAudiometry(new ValbeLia.GaldaLin.Domain.ModelEntities.SoundAudiometry(objectSource), false)
                    );


                // This merges all of AudiometryObjectFactory's registrations into this factory,
                // instead of naming each type here.
                theInstance.Add(
                    AudiometryObjectFactory.Instance
                    );


                // From here to WBClientAge the registrations cover tympanometry types. Several
                // names differ from the class they build: for example, "StandardTympanometry"
                // builds MultiHzStandardTympanometry and "Delta" builds MultiHzDelta.
                theInstance.Add<MultiHzTympanometry>(
                    "MultiHzTympanometry",
                    objectSource => new MultiHzTympanometry(objectSource)
                    );

                theInstance.Add<MultiHzStandardTympanometry>(
                    "StandardTympanometry",
                    objectSource => new MultiHzStandardTympanometry(objectSource)
                    );

                theInstance.Add<MultiHzDelta>(
                    "Delta",
                    objectSource => new MultiHzDelta(objectSource)
                    );

                theInstance.Add<MultiHzDeltaLine>(
                    "MultiHzDeltaLine",
                    objectSource => new MultiHzDeltaLine(objectSource)
                    );

                theInstance.Add<MultiHzResonanceTympanometry>(
                    "ResonanceTympanometry",
                    objectSource => new MultiHzResonanceTympanometry(objectSource)
                    );

                // The name says Live, but the class built is MultiHzRawTympanometry, so a renamed
                // class must keep this string to read existing data.
                theInstance.Add<MultiHzRawTympanometry>(
                    "MultiHzLiveTympanometry",
                    objectSource => new MultiHzRawTympanometry(objectSource)
                    );

                theInstance.Add<WideBandTympanometry>(
                    "WideBandTympanometry",
                        objectSource => new WideBandTympanometry(objectSource)
                    );

                theInstance.Add<WbtAveragePeak>(
                    "WbtAveragePeak",
                    objectSource => new WbtAveragePeak(objectSource)
                    );

                theInstance.Add<WBCustomFreqAvg>(
                    "WBCustomFreqAvg",
                    objectSource => new WBCustomFreqAvg(objectSource)
                    );

                theInstance.Add<WBAbsData>(
                    "WBAbsData",
                    objectSource => new WBAbsData(objectSource)
                    );

                theInstance.Add<WBAsorbanceData>(
                    "WBAsorbanceData",
                    objectSource => new WBAsorbanceData(objectSource)
                );

                theInstance.Add<WBUserTab>(
                    "WBUserTab",
                    objectSource => new WBUserTab(objectSource)
                );

                theInstance.Add<WBNorm>(
                    "WBNorm",
                    objectSource => new WBNorm(objectSource)
                );

                theInstance.Add<WideBandGraphLine>(
                    "WideBandGraphLine",
                    objectSource => new WideBandGraphLine(objectSource)
                );

                theInstance.Add<WideBandStandardTympanometry>(
                    "WideBandStandardTympanometry",
                        objectSource => new WideBandStandardTympanometry(objectSource)
                    );

                theInstance.Add<WBClientAge>(
                    "WBClientAge",
                    objectSource => new WBClientAge(objectSource)                    
                    );

                // The tympanometry sub-factory is merged after the explicit tympanometry entries
                // above.
                theInstance.Add(
                    TympanometryObjectFactory.Instance
                    );

                // The OAE screener types come in only through their own factory. None of them is
                // registered by name here.
                theInstance.Add(
                    OAEScreenerObjectFactory.Instance
                    );
                // Otoscopy is registered by name here, and then OtoscopeObjectFactory is merged
                // right after.
                theInstance.Add<Otoscopy>(
                    "Otoscopy",
                    objectSource => new Otoscopy(objectSource)
                    );
                theInstance.Add(
                    OtoscopeObjectFactory.Instance
                    );

                theInstance.Add<Option>(
                    "Option",
                    objectSource => new Option(objectSource)
                    );
                // Unlike the other entries, this one passes a static method group,
                // ReportFileNameOptions.CreateReportFileOption, instead of a lambda that calls a
                // constructor.
                theInstance.Add<ReportFileNameOptions>(
                    "ReportFileNameOptions",
                    ReportFileNameOptions.CreateReportFileOption
                    );
                // Examiner, Reliability, Location and Physician follow the same
                // name-to-constructor pattern. After Physician, CoreObjectFactory is merged as the
                // last step of the static constructor.
                theInstance.Add<Examiner>(
                    "Examiner",
                    objectSource => new Examiner(objectSource)
                    );

                theInstance.Add<Reliability>(
                    "Reliability",
                    objectSource => new Reliability(objectSource)
                    );
                theInstance.Add<Location>(
                    "Location",
                    objectSource => new Location(objectSource)
                    );

                theInstance.Add<Physician>(
                    "Physician",
                    objectSource => new Physician(objectSource)
                    );

                //add core objects
                theInstance.Add(
                    CoreObjectFactory.Instance
                    );
            }
        }
        #endregion Singleton
    }
}

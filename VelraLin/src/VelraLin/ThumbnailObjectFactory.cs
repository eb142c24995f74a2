using ValbeLia.GaldaLin.Domain;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorOAEScreener;
using ValbeLia.BrisaLor;
using ValbeLia.IxtadorTympanometry.Domain;

namespace VelraLin
{
    /// <summary>
    /// Exposes one shared object factory that combines template components with the core, test-type
    /// and reporting factories.
    /// </summary>
    public class ThumbnailObjectFactory
    {
        /// <summary>
        /// Gets the singleton instance of the ObjectFactory for ThumbnailGenerator.
        /// </summary>
        public static IObjectFactory Instance
        {
            get
            {
                return SingletonHelper.TheInstance;
            }
        }

        /// <summary>
        /// Building the factory in a nested class's static constructor defers it until Instance is
        /// first read. The runtime runs that constructor once, even when several threads race.
        /// </summary>
        private static class SingletonHelper
		{
			internal static readonly ObjectFactory TheInstance;

			/// <summary>
			/// Initializes static members.
			/// Explicit static constructor to tell C# compiler not to mark type as beforefieldinit.
			/// </summary>
			static SingletonHelper()
			{
				TheInstance = new ObjectFactory();
				
				TheInstance.Add("TemplateComponent",
				                objectSource => new TemplateComponent(objectSource));
				TheInstance.Add(CoreObjectFactory.Instance);
				TheInstance.Add(AudiometryObjectFactory.Instance);
				TheInstance.Add(TympanometryObjectFactory.Instance);
				TheInstance.Add(OAEScreenerObjectFactory.Instance);
				TheInstance.Add(ReportBuilderObjectFactory.Instance);
				TheInstance.Add(ReportingFactory.Instance.ReportObjects);
			}
		}
    }
}

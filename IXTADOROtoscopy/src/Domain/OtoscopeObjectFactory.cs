using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;

namespace ValbeLia.IxtadorOtoscopy.Domain
{
    /// <summary>
    /// Maps the names held in stored data to the otoscopy constructors, so saved otoscopy tests
    /// and their images are rebuilt as their domain objects.
    /// </summary>
    public static class OtoscopeObjectFactory
    {
        public static IObjectFactory Instance => SingletonHelper.instance;

        private static class SingletonHelper
        {
            internal static readonly ObjectFactory instance;

            static SingletonHelper()
            {
                instance = new ObjectFactory();
                instance.Add(Otoscopy.Moniker, d => new Otoscopy(d));
                instance.Add(OtoscopyDetail.Moniker, d => new OtoscopyDetail(d));
            }
        }
    }
}

/*
 * Defines the two batch test types, Corti and Audiometry, as static Enumeration instances built
 * from a moniker and a resource phrase. This class assigns no DefaultValue.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    public class BatchTestType : Enumeration<BatchTestType>
    {
        public static readonly BatchTestType Corti;
        public static readonly BatchTestType Audiometry;

        static BatchTestType()
        {
            Corti = new BatchTestType("Corti", Resources.CortiNamePhrase);
            Audiometry = new BatchTestType("Audiometry", Resources.AudiometryPhrase);
        }

        private BatchTestType(string moniker, string phrase)
            : base(moniker, phrase)
        {
        }
    }
}

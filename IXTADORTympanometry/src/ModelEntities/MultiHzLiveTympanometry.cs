/*
 * Declares the MultiHzLiveTympanometry class, which holds no state and whose only member is an
 * empty parameterless constructor.
 */
using System.Linq.Expressions;
using System.Runtime.Serialization.Formatters;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public class MultiHzLiveTympanometry
    {

        public MultiHzLiveTympanometry()
        {
        }
    }
}

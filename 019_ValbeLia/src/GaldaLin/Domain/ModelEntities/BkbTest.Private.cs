using System;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.GaldaLin.Domain.Model;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public partial class BkbTest
    {
        /// <summary>
        /// Resolves a member name from a lambda so the string constants follow renames.
        /// </summary>
        private static String GetPropertyName(Expression<Func<BkbTest, Object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}

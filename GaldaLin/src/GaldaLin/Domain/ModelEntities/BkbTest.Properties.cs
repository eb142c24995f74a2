/*
 * Declares BkbTest's public measured items, age group and two groups, each a pass-through to a
 * Property field from the other part of the class, plus string constants naming them.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using ValbeLia.GaldaLin.Properties;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public partial class BkbTest
    {
        /// <summary>
        /// Unlike the session-info lists, this setter stores the given sequence as it is, without
        /// copying, so the caller and this object share it.
        /// </summary>
        public IEnumerable<BkbMeasured> Measured
        {
            get { return measuredProperty.Value; }
            set { measuredProperty.Value = value; }
        }

        public AgeGroup AgeGroup
        {
            get { return ageGroupProperty.Value; }
            set { ageGroupProperty.Value = value; }
        }

        public BkbGroup Group1
        {
            get { return group1Property.Value; }
            set { group1Property.Value = value; }
        }

        public BkbGroup Group2
        {
            get { return group2Property.Value; }
            set { group2Property.Value = value; }
        }

        /// <summary>
        /// Each constant is computed once, at type initialization, from a lambda selecting its
        /// property.
        /// </summary>
        public static readonly String AgeGroupPropertyName =
            GetPropertyName(x => x.AgeGroup);

        public static readonly String MeasuredName =
            GetPropertyName(x => x.Measured);

        public static readonly String Group1PropertyName =
            GetPropertyName(x => x.Group1);

        public static readonly String Group2PropertyName =
            GetPropertyName(x => x.Group2);
    }
}

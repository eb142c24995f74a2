/*
 * Exposes the audiometry session's four speech norm curves and its two PTA frequency lists as
 * public properties. Each property is backed by a Property field declared in the other part of
 * this class. Setters of these list-valued properties copy the given sequence into a new List
 * before storing it. The name constants give each property's name as a string, computed from a
 * lambda over that property.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using ValbeLia.GaldaLin.Properties;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public partial class AudiometrySessionInfo
    {
        /// <summary>
        /// The setter stores a fresh List built from the given sequence, so later changes to the
        /// caller's collection don't reach the stored curve, and null is stored as null. The getter
        /// hands back the stored list itself, typed only as IEnumerable.
        /// </summary>
        public IEnumerable<SpeechCurvePoint> PhoneSingleSyllabicNormCurve
        {
            get { return phoneSingleSyllabicNormCurveProperty.Value; }
            set { phoneSingleSyllabicNormCurveProperty.Value = value == null ? null : new List<SpeechCurvePoint>(value); }
        }

        public IEnumerable<SpeechCurvePoint> PhoneMultiSyllabicNormCurve
        {
            get { return phoneMultiSyllabicNormCurveProperty.Value; }
            set { phoneMultiSyllabicNormCurveProperty.Value = value == null ? null : new List<SpeechCurvePoint>(value); }
        }

        public IEnumerable<SpeechCurvePoint> FreeFieldSingleSyllabicNormCurve
        {
            get { return freeFieldSingleSyllabicNormCurveProperty.Value; }
            set { freeFieldSingleSyllabicNormCurveProperty.Value = value == null ? null : new List<SpeechCurvePoint>(value); }
        }

        public IEnumerable<SpeechCurvePoint> FreeFieldMultiSyllabicNormCurve
        {
            get { return freeFieldMultiSyllabicNormCurveProperty.Value; }
            set { freeFieldMultiSyllabicNormCurveProperty.Value = value == null ? null : new List<SpeechCurvePoint>(value); }
        }

        /// <summary>
        /// The frequency lists follow the same copy-on-set rule as the curves: a null sequence
        /// clears the value, and any other sequence is copied element by element.
        /// </summary>
        public IEnumerable<Frequency> PtaFrequenciesAc
        {
            get { return ptaFrequenciesAcProperty.Value; }
            set { ptaFrequenciesAcProperty.Value = value == null ? null : new List<Frequency>(value); }
        }

        public IEnumerable<Frequency> PtaFrequenciesBc
        {
            get { return ptaFrequenciesBcProperty.Value; }
            set { ptaFrequenciesBcProperty.Value = value == null ? null : new List<Frequency>(value); }
        }

        /// <summary>
        /// Each name is static readonly, so it is computed once, when the type is first
        /// initialized.
        /// </summary>
        public static readonly String FreeFieldMultiSyllabicNormCurvePropertyName =
            GetPropertyName(x => x.FreeFieldMultiSyllabicNormCurve);

        public static readonly String FreeFieldSingleSyllabicNormCurvePropertyName =
            GetPropertyName(x => x.FreeFieldSingleSyllabicNormCurve);

        public static readonly String PhoneMultiSyllabicNormCurvePropertyName =
            GetPropertyName(x => x.PhoneMultiSyllabicNormCurve);

        public static readonly String PhoneSingleSyllabicNormCurvePropertyName =
            GetPropertyName(x => x.PhoneSingleSyllabicNormCurve);

        public static readonly String PtaFrequenciesAcPropertyName =
            GetPropertyName(x => x.PtaFrequenciesAc);

        public static readonly String PtaFrequenciesBcPropertyName =
            GetPropertyName(x => x.PtaFrequenciesBc);
    }
}

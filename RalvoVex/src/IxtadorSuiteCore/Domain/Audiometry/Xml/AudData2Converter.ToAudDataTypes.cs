/*
 * Maps enum values from the GaldaLin model back to this domain's enums by scanning the class's map
 * collections of pairs, matching on the second item and returning the first. Each scan stops at
 * the first match, so a value paired more than once resolves to the earliest entry, and a value
 * with no pair yields a fallback.
 */
using System;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
    public static partial class AudData2Converter
    {
        #region Private Methods

        private static ConductionType ToConductionType( this GaldaLin.Domain.Model.ConductionType conductionType )
        {
            foreach( var tuple in ConductionTypeMap)
            {
                if( tuple.Item2 == conductionType )
                {
                    return tuple.Item1;
                }
            }

            // No pair matched, so the caller gets None rather than an exception.
            return ConductionType.None;
        }

        private static MeasurementType ToMeasurementType( this GaldaLin.GaldaLin.Domain.Model.MeasurementType measurementType )
        {
            foreach( var tuple in  MeasurementTypeMap)
            {
                if( tuple.Item2 == measurementType )
                {
                    return tuple.Item1;
                }
            }

            return MeasurementType.Undefined;
        }

        private static ThresholdStatusType ToThresholdStatusType( this GaldaLin.Domain.Model.CompletionStatus completionStatus )
        {
            foreach (var tuple in ThresholdStatusTypeMap)
            {
                if (tuple.Item2 == completionStatus)
                {
                    return tuple.Item1;
                }
            }

            return ThresholdStatusType.Undefined;
        }

        /// <summary>
        /// Lets map entries be built with type inference instead of spelling out the Tuple type
        /// arguments.
        /// </summary>
        private static Tuple<T1,T2> CreateTuple<T1,T2>( T1 t1, T2 t2 )
        {
            return new Tuple<T1, T2>( t1, t2 );
        }

        #endregion Private Methods
    }
}

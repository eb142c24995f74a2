using System.Collections.Generic;
using System.Linq;
using ShelbyConfigData;
using EvnoVik;
using EvnoVik.Queries;

namespace Ixtador.Audiogram.Helpers
{
    /// <summary>
    /// Static methods to assist with creating the masking table.
    /// </summary>
    public static class MaskingTableHelper
    {
        #region Methods

        /// <summary>
        /// Retrieves the visible masked points of the specified test that lie within the frequency range.
        /// </summary>
        /// <param name="pureToneTest">The pure tone test.</param>
        /// <param name="lowestFrequency">The lowest frequency.</param>
        /// <param name="highestFrequency">The highest frequency.</param>
        public static List<AudTonePointRecord> GetDisplayedMaskedPoints(this PureToneDataPureToneTest pureToneTest, double lowestFrequency, double highestFrequency)
        {
            // A null test yields null rather than an empty list, so callers must check for null
            // before enumerating.
            if (pureToneTest == null)
            {
                return null;
            }

            // Both bounds are inclusive, so a point sitting exactly on the lowest or highest
            // frequency is kept.
            return QueryComponent.GetAllVisibleMaskedPointsFromPureToneTest(pureToneTest)
                .Where(x => x.StimulusFrequency >= lowestFrequency && x.StimulusFrequency <= highestFrequency)
                .ToList();
        }

        /// <summary>
        /// Gets the points for the specified <see cref="EarSide"/>.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <param name="earSide">The ear side.</param>
        public static List<AudTonePointRecord> GetPointsForSide(this List<AudTonePointRecord> points, EarSide earSide)
        {
            if (points == null)
            {
                return null;
            }

            // Filters on the ear of the test condition, not on the masking ear recorded on the
            // point.
            return points.Where(p => p.Wrapper.Condition.EarSide == earSide).ToList();
        }

        /// <summary>
        /// "Loads" the points into the table values. This method will load the appropriate values of the points into their respective masking table value.
        /// </summary>
        /// <param name="maskingValues">The masking values.</param>
        /// <param name="points">The points to load into the values.</param>
        /// <param name="boneTransducer">The bone transducer. Only set by bone tests.</param>
        public static void PopulateData(this IEnumerable<Models.MaskingTableValue> maskingValues, List<AudTonePointRecord> points, BoneType? boneTransducer = null)
        {
            // With no points the values are left untouched, so levels from an earlier load remain;
            // with points, every value is overwritten, including with null.
            if (points == null || !points.Any())
            {
                return;
            }

            // Free field points share the AC column with air conduction points.
            var acPoints = points.Where(x => x.ConductionType.IsACConduction()
            || x.ConductionType.IsFFConduction()).ToList();

            var bcPoints = points.Where(x => x.ConductionType.IsBCConduction()).ToList();

            foreach (var maskingValue in maskingValues)
            {
                var displayFrequency = maskingValue.LogicalFrequency;

                // Exact double equality: a point only lands in a column whose logical frequency
                // matches it bit for bit. If several points share a frequency, the first in list
                // order wins.
                var acPoint = acPoints.FirstOrDefault(x => x.StimulusFrequency == displayFrequency);
                var bcPoint = bcPoints.FirstOrDefault(x => x.StimulusFrequency == displayFrequency);

                var acMaskingLevel = acPoint?.MaskingLevel;
                var bcMaskingLevel = bcPoint?.MaskingLevel;

                maskingValue.AcMaskingLevel = acMaskingLevel;
                maskingValue.BcMaskingLevel = bcMaskingLevel;

                // The ear side is only written when a point exists, so a column without a point
                // keeps whatever ear side it had before.
                if (acPoint != null)
                {
                    // The masking ear recorded on the point takes precedence; without it the ear
                    // of the test condition is shown.
                    maskingValue.AcEarSide = acPoint.MaskingEarSideSpecified
                        ? acPoint.MaskingEarSide
                        : acPoint.Wrapper.Condition.EarSide;
                }

                if (bcPoint != null)
                {
                    maskingValue.BcEarSide = bcPoint.MaskingEarSideSpecified
                        ? bcPoint.MaskingEarSide
                        : bcPoint.Wrapper.Condition.EarSide;
                }
            }
        }
        #endregion
    }
} //EOF

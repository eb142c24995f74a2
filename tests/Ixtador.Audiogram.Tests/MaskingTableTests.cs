/*
 * Checks how one ear's masking table is filled from a loaded pure-tone test. Table makes one row
 * per frequency from 250 to 4000 Hz. It asks the test for the masked points displayed in that
 * range and keeps the given ear's points. It hands the air points and then the bone points to
 * PopulateData. The first test checks each row's masking levels and masked ear for both ears; the
 * second checks the inclusive range, a null test, and populating with no points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoVik;
using EvnoVik.Queries;
using Ixtador.Audiogram.Helpers;
using Ixtador.Audiogram.Models;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using Xunit;

namespace Ixtador.Audiogram.Tests
{
    public class MaskingTableTests
    {
        private static readonly int[] Frequencies = { 250, 500, 1000, 2000, 4000 };

        /// <summary>
        /// The table of one ear, filled as the suite fills it: the ear's visible masked points in the
        /// format's range, the air ones then the bone ones.
        /// </summary>
        private static List<MaskingTableValue> Table(PureToneDataPureToneTest test, EarSide ear)
        {
            // Each row gets its frequency in both frequency slots and null air and bone levels, so
            // a frequency with no masked point keeps null in the table.
            var table = Frequencies.Select(f => new MaskingTableValue(f, f, null, null)).ToList();
            // First and Last give the bounds 250 and 4000; the second test shows both bounds are
            // included.
            var maskingPoints = test.GetDisplayedMaskedPoints(Frequencies.First(), Frequencies.Last()).GetPointsForSide(ear);
            // Air points come before bone points in the single list PopulateData receives.
            var outputPoints = maskingPoints.GetOneSideMaskedPointsForACMaskingTable().Concat(maskingPoints.GetOneSideMaskedPointsForBCMaskingTable()).ToList();
            table.PopulateData(outputPoints);
            return table;
        }

        [Fact]
        public void TableShowsEachEarsMaskingLevelsAndTheMaskedEar()
        {
            var test = PureToneSample.LoadTest();

            var left = Table(test, EarSide.Left);
            // Rows run 250, 500, 1000, 2000, 4000, so index 2 is 1000 Hz and index 3 is 2000 Hz.
            // The left ear has air masking only at 1000 Hz, at 70.
            Assert.Equal(new int?[] { null, null, 70, null, null }, left.Select(v => v.AcMaskingLevel));
            Assert.Equal(new int?[] { null, null, 40, 45, null }, left.Select(v => v.BcMaskingLevel));
            // The masked ear recorded on the point wins; without it the test ear is shown.
            Assert.Equal(EarSide.Right, left[2].AcEarSide);
            Assert.Equal(EarSide.Left, left[3].BcEarSide);

            var right = Table(test, EarSide.Right);
            Assert.Equal(new int?[] { null, null, 50, null, null }, right.Select(v => v.AcMaskingLevel));
            // The right ear has no bone masking at any frequency, so every bone level stays at its
            // initial null.
            Assert.All(right, v => Assert.Null(v.BcMaskingLevel));
            Assert.Equal(EarSide.Right, right[2].AcEarSide);
        }

        [Fact]
        public void RangeIsInclusiveAndNoPointsLeaveTheTableAsItWas()
        {
            var test = PureToneSample.LoadTest();

            // A null test gives null, not an empty list.
            Assert.Null(MaskingTableHelper.GetDisplayedMaskedPoints(null, 125, 8000));
            // Bounds of 1000 to 1000 still return the three masked points at that frequency. A
            // range lying between sample frequencies returns none.
            Assert.Equal(new[] { 1000, 1000, 1000 }, test.GetDisplayedMaskedPoints(1000, 1000).Select(p => p.StimulusFrequency));
            Assert.Empty(test.GetDisplayedMaskedPoints(1001, 1999));

            var table = new List<MaskingTableValue> { new MaskingTableValue(1000, 1000, 30, 20) };
            // An empty point list leaves the existing 30 and 20 in place rather than clearing
            // them.
            table.PopulateData(new List<AudTonePointRecord>());
            Assert.Equal(30, table[0].AcMaskingLevel);
            Assert.Equal(20, table[0].BcMaskingLevel);
        }
    }
}

/*
 * Test error codes, each created with a moniker and a second text taken from Properties.Resources,
 * so that text follows whatever the resources supply when the class loads. NoError is the default.
 * The static constructor fills TestErrorCodeTuples after the field initializers have created all
 * thirteen instances.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public sealed class TestErrorCode : Enumeration<TestErrorCode>
    {
        static TestErrorCode()
        {
            DefaultValue = NoError;

            // Pairs every declared code with its moniker in declaration order, so position 0 is
            // NoError and the last is BufferOverflow; a code added below needs a matching entry
            // here to appear in this list.
            TestErrorCodeTuples = new List<Tuple<TestErrorCode, string>>
            {
                new Tuple<TestErrorCode, string>(NoError, NoError.Moniker),
                new Tuple<TestErrorCode, string>(UndefinedError, UndefinedError.Moniker),
                new Tuple<TestErrorCode, string>(ReflexLevelNotFound, ReflexLevelNotFound.Moniker),
                new Tuple<TestErrorCode, string>(LevelTooHigh, LevelTooHigh.Moniker),
                new Tuple<TestErrorCode, string>(ShoulderBoxNotConected, ShoulderBoxNotConected.Moniker),
                new Tuple<TestErrorCode, string>(ProbeNotConnected, ProbeNotConnected.Moniker),
                new Tuple<TestErrorCode, string>(ProbeRemovedFromEarUnderTest, ProbeRemovedFromEarUnderTest.Moniker),
                new Tuple<TestErrorCode, string>(PressureCalibrationLevelOutOfRange, PressureCalibrationLevelOutOfRange.Moniker),
                new Tuple<TestErrorCode, string>(ProbeNotCalibrated, ProbeNotCalibrated.Moniker),
                new Tuple<TestErrorCode, string>(ProbeNotWbtCalibrated, ProbeNotWbtCalibrated.Moniker),
                new Tuple<TestErrorCode, string>(PumpLeakingError, PumpLeakingError.Moniker),
                new Tuple<TestErrorCode, string>(Blocking, Blocking.Moniker),
                new Tuple<TestErrorCode, string>(BufferOverflow, BufferOverflow.Moniker),
            };
        }

        /// <summary>
        /// Private, so the fields below are the only codes that can exist.
        /// </summary>
        private TestErrorCode(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        /// <summary>
        /// Each moniker repeats its field name exactly, so text lookups must use these same
        /// spellings.
        /// </summary>
        public static readonly TestErrorCode NoError = new TestErrorCode("NoError", Properties.Resources.NoError);
        public static readonly TestErrorCode UndefinedError = new TestErrorCode("UndefinedError", Properties.Resources.UndefinedError);
        public static readonly TestErrorCode ReflexLevelNotFound = new TestErrorCode("ReflexLevelNotFound", Properties.Resources.ReflexLevelNotFound);
        public static readonly TestErrorCode LevelTooHigh = new TestErrorCode("LevelTooHigh", Properties.Resources.LevelTooHigh);
        public static readonly TestErrorCode ShoulderBoxNotConected = new TestErrorCode("ShoulderBoxNotConected", Properties.Resources.ShoulderBoxNotConected);
        public static readonly TestErrorCode ProbeNotConnected = new TestErrorCode("ProbeNotConnected", Properties.Resources.ProbeNotConnected);
        public static readonly TestErrorCode ProbeRemovedFromEarUnderTest = new TestErrorCode("ProbeRemovedFromEarUnderTest", Properties.Resources.ProbeRemovedFromEarUnderTest);
        public static readonly TestErrorCode PressureCalibrationLevelOutOfRange = new TestErrorCode("PressureCalibrationLevelOutOfRange", Properties.Resources.PressureCalibrationLevelOutOfRange);
        public static readonly TestErrorCode ProbeNotCalibrated = new TestErrorCode("ProbeNotCalibrated", Properties.Resources.ProbeNotCalibrated);
        public static readonly TestErrorCode ProbeNotWbtCalibrated = new TestErrorCode("ProbeNotWbtCalibrated", Properties.Resources.ProbeNotWbtCalibrated);
        public static readonly TestErrorCode PumpLeakingError = new TestErrorCode("PumpLeakingError", Properties.Resources.PumpLeakingError);
        public static readonly TestErrorCode Blocking = new TestErrorCode("Blocking", Properties.Resources.Blocking);
        public static readonly TestErrorCode BufferOverflow = new TestErrorCode("BufferOverflow", Properties.Resources.BufferOverflow);

        /// <summary>
        /// Filled once by the static constructor; readonly fixes only the reference, and the list
        /// contents are shared by all callers.
        /// </summary>
        public static readonly List<Tuple<TestErrorCode, string>> TestErrorCodeTuples;
    }
}

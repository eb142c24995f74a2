/*
 * Defines the Masked and Unmasked test conditions with monikers only and no localized label.
 * Unmasked, the second value declared, is the default rather than Masked.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public sealed class TestCondition : Enumeration<TestCondition>
    {
        #region Public Properties

        public static readonly TestCondition Masked;

        public static readonly TestCondition Unmasked;

        #endregion

        #region Constructors

        static TestCondition()
        {
            Masked = new TestCondition("Masked");
            Unmasked = new TestCondition("Unmasked");

            DefaultValue = Unmasked;
        }

        private TestCondition(string moniker)
            : base(moniker)
        {
        }
        #endregion
    }
}

/*
 * Implements IPatulousEtfTympanometry on top of Tympanometry. Stimulus, timing, marking and reflex
 * values are plain auto-properties. The trace and XY-pair collections read as null, and every Add
 * and Remove throws NotSupportedException. Clone goes through the copy constructor, and the test
 * never reports itself empty.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// PatulousEtfTympanometry entity type
    /// </summary>
    public partial class PatulousEtfTympanometry : Tympanometry, IPatulousEtfTympanometry
    {
        #region SupportsValidationBase

        /// <summary>
        /// Evaluated again on every read rather than cached, through GetDescription.
        /// </summary>
        public override string TestDescription => GetDescription();

        /// <summary>
        /// The same description as the patulous test that replaced this one.
        /// </summary>
        private static string GetDescription()
        {
            // No format arguments are supplied, so the resource text itself is the format string.
            return string.Format(Properties.Resources.PatulousETFTestDescriptionPhrase);
        }

        #endregion SupportsValidationBase

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PatulousEtfTympanometry"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public PatulousEtfTympanometry(PatulousEtfTympanometry other) :
            base(other)
        {
            // The source instance passes through ArgumentUtil.VerifyMandatoryArgument and is
            // wrapped in a DelegateValueChooser before reaching CtorHelper.
            CtorHelper(new DelegateValueChooser<PatulousEtfTympanometry>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        private void CtorHelper(IValueChooser<PatulousEtfTympanometry> initialTympanometryValueChooser)
        {
        }

        #endregion Constructors

        #region ProperCloneImplementation

        public override ITest Clone()
        {
            // Builds a new instance from this one through the copy constructor and returns it
            // typed as ITest.
            return new PatulousEtfTympanometry(this);
        }

        #endregion ProperCloneImplementation

        public override bool IsEmpty
        {
            // Returns false whatever the property values are.
            get { return false; }
        }

        public OnOff AutoSequence { get; set; }
        public Stimulus Stimulus { get; set; }

        public StimulusEarStatus StimulusEarStatus { get; set; }
        public Millisecond OnDuration { get; set; }
        public Millisecond OffDuration { get; set; }
        public double ClickRate { get; set; }
        /// <summary>
        /// Reads as null rather than as an empty sequence, so callers must check for null before
        /// enumerating.
        /// </summary>
        public IEnumerable<Trace> Traces => null;

        /// <summary>
        /// Every trace mutator here, single or bulk, throws NotSupportedException.
        /// </summary>
        public bool Add(Trace trace)
        {
            throw new NotSupportedException();
        }

        public void Add(IEnumerable<Trace> trace)
        {
            throw new NotSupportedException();
        }

        public bool Remove(Trace trace)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// XY pairs behave like traces: the property reads as null, and every mutator below throws
        /// NotSupportedException.
        /// </summary>
        public IEnumerable<XyPair> XyPairs => null;

        public bool Add(XyPair xyPair)
        {
            throw new NotSupportedException();
        }

        public void Add(IEnumerable<XyPair> xyPairs)
        {
            throw new NotSupportedException();
        }

        public bool Remove(XyPair xyPair)
        {
            throw new NotSupportedException();
        }

        public bool Marked { get; set; }
        public ReflexTypes ReflexType { get; set; }
        public ReflexTestResults ReflexResult { get; set; }
    }
}

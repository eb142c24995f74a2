/*
 * Pairs one audiogram tone point with the measurement condition taken from a factory, and holds
 * the state used to draw its symbol: overlap type, line indices, which of two symbols to use and
 * whether it is visible. The constructor either adopts the factory's InnerPoint when loading from
 * XML or asks the factory for a new tone point, then links that point back to this record. The
 * subclasses only forward to the base constructor, except HFPhoneRecord, which also marks its tone
 * point as a high-frequency phone.
 */
using System;
using System.Xml.Serialization;

namespace EvnoVik
{
    /// <summary>
    /// Base class for AudLogicRecord. Use the AudLogicRecordFactory to construct the instance.
    /// </summary>
    public abstract class AudLogicRecord
    {
        /// <summary>
        /// The factory is dereferenced at once, so it must not be null; Condition is copied from it
        /// before either branch because the non-XML branch reads Condition.StimulusSignalOutput.
        /// </summary>
        public AudLogicRecord(IAudLogicRecordFactory factory)
        {
            Factory = factory;
            Condition = factory.Condition;
            PointOverlapType = OverlapType.NoOverlap;
            IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency = false;
            HasHigherLevelBiSymbol = false;
            UsingSecondSymbol = false;
            ShowSecondSymbol = true;
            
            // When loading from XML the existing point is reused and all three line indices start
            // at -1, meaning nothing has been rendered for this record yet.
            if (factory.CreateFromXml)
            {
                TonePoint = factory.InnerPoint;
                LineIndexL = -1;
                LineIndexH = -1;
                LineGroupIndex = -1;
            }
            else
            {
                // The flag passed is true only when the stimulus goes to the free-field output,
                // for example FFRecord loaded with a free-field condition.
                TonePoint = Factory.CreateAudTonePointRecordForAudLogicRecord(
                    Condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField
                    );
            }
            // This runs after both branches so the back-link is set whether the point was reused
            // or newly created.
            TonePoint.Wrapper = this;
            IsVisible = true;
        }
        private IAudLogicRecordFactory Factory { get; set; }
        public AudMeasConditionsRecord Condition { get; set; }
        public AudTonePointRecord TonePoint { get; set; }

        #region calculated
        public OverlapType PointOverlapType { get; set; }
        public bool IsBiSymbolAndHasSameBiSymbolInOtherSideSameFrequency { get; set; }
        public bool HasHigherLevelBiSymbol { get; set; }
        /// <summary>
        /// Index of the rendered Unmasked(AC)/HLConditionMasked(AC)/BC/FF symbol
        /// </summary>
        public int LineIndexL { get; set; }

        /// <summary>
        /// Index = -1 if not rendered
        /// HF line
        /// </summary>
        public int LineIndexH { get; set; }
        /// <summary>
        /// Index of the rendered Masked group symbol
        /// </summary>
        public int LineGroupIndex { get; set; }
        /// <summary>
        /// Controls which symbol is rendered if biDirection == Double.
        /// </summary>
        public bool UsingSecondSymbol { get; set; }

        public bool ShowSecondSymbol { get; set; }
        /// <summary>
        /// Show/Hide UI control.
        /// </summary>
        public bool IsVisible { get; set; }
        #endregion
    }

    public class PhoneRecord : AudLogicRecord
    {
        public PhoneRecord(IAudLogicRecordFactory factory) : base(factory) { }
    }
    
    public class HFPhoneRecord : PhoneRecord
    {
        /// <summary>
        /// The base constructor has already assigned TonePoint before this body runs, so the flag
        /// is set on the point this record wraps.
        /// </summary>
        public HFPhoneRecord(IAudLogicRecordFactory factory) : base(factory) { TonePoint.IsHFPhone = true; }
    }
    
    public class InsertPhoneRecord : PhoneRecord
    {
        public InsertPhoneRecord(IAudLogicRecordFactory factory) : base(factory) { }
    }

    public class BoneMastoidRecord : AudLogicRecord
    {
        public BoneMastoidRecord(IAudLogicRecordFactory factory) : base(factory) { }
    }
    
    public class BoneForeheadRecord : BoneMastoidRecord
    {
        public BoneForeheadRecord(IAudLogicRecordFactory factory) : base(factory) { }
    }

    public class FFRecord : AudLogicRecord
    {
        public FFRecord(IAudLogicRecordFactory factory) : base(factory) { }
    }

    public class FFAidedRecord : FFRecord
    {
        public FFAidedRecord(IAudLogicRecordFactory factory) : base(factory) { }
    }

    public class FFCIRecord : FFRecord
    {
        public FFCIRecord(IAudLogicRecordFactory factory) : base(factory) { }
    }
}

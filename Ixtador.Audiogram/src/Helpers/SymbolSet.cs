using System.Collections.Generic;
using System.Drawing;
using ShelbyConfigData;
using EvnoVik;
using AudSessionAudSettingsSymbolSet = EvnoVik.AudSessionAudSettingsSymbolSet;

namespace Ixtador.Audiogram.Helpers
{
    /// <summary>
    /// Holds the symbol set chosen for the current display and publishes itself to SymbolImages
    /// whenever the set changes.
    /// </summary>
    public class SymbolSet : ISymbolSetInfo
    {
        // FIRST CHECK THE HISTORY BEFORE MAKING CHANGES TO THIS.
        private static readonly Dictionary<SymbolSetType, bool> BlackMaskedSpeakerSymbolPerSymbolSet =
            new Dictionary<SymbolSetType, bool>
            {
                {SymbolSetType.USA, false},
                {SymbolSetType.Australia, false},
                {SymbolSetType.China, true},
                {SymbolSetType.HongKong, false},
                {SymbolSetType.UK, false},
                {SymbolSetType.Israel, false}
            };

        private const SymbolSetType DefaultSymbolSetType = SymbolSetType.USA;
        private SymbolSetType _currentSymbolSet;

        public SymbolSet()
        {
            _currentSymbolSet = DefaultSymbolSetType;
        }

        public bool IsUKSet => _currentSymbolSet == SymbolSetType.UK;
        public bool IsAustraliaSet => _currentSymbolSet == SymbolSetType.Australia;
        public bool IsHongKongSet => _currentSymbolSet == SymbolSetType.HongKong;
        public bool IsChinaSet => _currentSymbolSet == SymbolSetType.China;
        public bool IsIsraelSet => _currentSymbolSet == SymbolSetType.Israel;

        public bool IsDefaultSet => _currentSymbolSet == SymbolSetType.USA;

        /// <summary>
        /// The indexer throws for any SymbolSetType missing from the table, so a new set type needs
        /// an entry there.
        /// </summary>
        public bool HasBlackMaskedSpeakerSymbol => BlackMaskedSpeakerSymbolPerSymbolSet[_currentSymbolSet];

        /// <summary>
        /// Update the current symbol set just for use with the new audiogram. 
        /// For now this is just being used with drawing/loading complete audiogram display. 
        /// DO NOT use this when generating completed fields. 
        /// Some symbol sets are configured per tenant and some are adjustable per test. 
        /// DO NOT USE AudiogramSession directly because it won't be updated with adjustments per test.
        /// </summary>
        /// <param name="session">Uses AudiogramSession.AudSession.AudSettings.SymbolSet.</param>
        public void UpdateSymbolSet(AudSession session)
        {
            // Throws if the session or its settings are null.
            UpdateSymbolSet(ToSymbolSetType(session.AudSettings.SymbolSet));
        }

        /// <summary>
        /// If all passed into the function are not temporary then ALWAYS set it when you load the XML.
        /// If for saving purposes DO NOT set the symbol. 
        /// This will update SymbolImages to use the correct symbol set while the application is running.
        /// </summary>
        /// <param name="symbolSetType">The symbolSetType to use for displaying in this session.</param>
        public void UpdateSymbolSet(SymbolSetType symbolSetType)
        {
            _currentSymbolSet = symbolSetType;
            // Assigning this instance globally means every consumer of SymbolImages.SymbolSet,
            // such as the path style converter, sees the change at once.
            SymbolImages.SymbolSet = this;
        }

        /// <summary>
        /// Method should be in this class. Do not have to pass in symbol set.
        /// </summary>
        /// <param name="isAcConduction"></param>
        /// <param name="isMasked"></param>
        /// <returns></returns>
        public bool UsingSecondSymbol(bool isAcConduction, bool isMasked)
        {
            // True only for the UK set with unmasked air conduction; free field and bone
            // conduction are excluded because callers pass false for isAcConduction.
            return IsUKSet // UK
                   && isAcConduction // AC
                   // AC Only - It does not include: FreeField and BoneConduction (This means it will not be true if ThresholdCondition is IntermediateCondition.)
                   // Masked
                   && !isMasked; // False(AC - Unmasked)
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        /// <param name="earSide"></param>
        /// <param name="index"></param>
        /// <param name="usingSecondSymbol"></param>
        /// <returns></returns>
        public Bitmap GetBitmap(EarSide earSide, int index, bool usingSecondSymbol)
        {
            return null;
        }

        ///<summary>
        /// Converts from the AudSessionAudSettingsSymbolSet enum to SymbolSetType enum
        /// This takes a AudSession.AudSettings.SymbolSet from the Xml and converts it to 
        /// ShelbyConfigData.SymbolSetTypeValue so it can be used in SymbolImages
        /// you can call this only to update the symbolSourceFunction of SymbolImages
        /// with Ixtador.Audiogram.Helpers.SymbolSet.UpdateSymbolSet(...)
        /// </summary>
        /// <param name="audSessionSymbolSet"></param>
        /// <returns>The converted value or Default</returns>
        private static SymbolSetType ToSymbolSetType(AudSessionAudSettingsSymbolSet audSessionSymbolSet)
        {
            // Any value not listed, including future ones, falls back to the Default set.
            switch (audSessionSymbolSet)
            {
                case AudSessionAudSettingsSymbolSet.Australia:
                    return SymbolSetType.Australia;
                case AudSessionAudSettingsSymbolSet.China:
                    return SymbolSetType.China;
                case AudSessionAudSettingsSymbolSet.HongKong:
                    return SymbolSetType.HongKong;
                case AudSessionAudSettingsSymbolSet.UK:
                    return SymbolSetType.UK;
                case AudSessionAudSettingsSymbolSet.Israel:
                    return SymbolSetType.Israel;
                default:
                    return SymbolSetType.USA;
            }
        }
    }
}

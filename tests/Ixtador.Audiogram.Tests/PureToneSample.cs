/*
 * Builds a pure-tone session as XML text and loads it the way the suite does, giving tests a fixed
 * set of thresholds. Condition writes one measurement-condition element per GUID, and Point writes
 * one tone point that refers to a condition by that GUID. The Xml field joins them inside a fixed
 * client and session frame. LoadTest parses the text, applies the session's symbol set, builds the
 * drawing points from the tone points and device info in that order, and returns the first
 * pure-tone test.
 */
using EvnoVik;
using Ixtador.Audiogram.Helpers;

namespace Ixtador.Audiogram.Tests
{
    /// <summary>
    /// A pure-tone test as an audiometer exports it: both ears' air conduction unmasked from 250 to
    /// 4000 Hz and masked at 1000 Hz (the left ear masked from the right), and the left ear's bone
    /// conduction unmasked at 500 and masked at 1000 and 2000 Hz.
    /// </summary>
    internal static class PureToneSample
    {
        /// <summary>
        /// Condition GUIDs encode ear, conduction and masking (r-acm is right, air, masked) and
        /// every point names one. The transducer GUIDs the points use, t-phone and t-bone, are the
        /// ones declared under DeviceInfo. At 1000 Hz each ear has both an unmasked and a masked
        /// air point (right 20 and 35, left 50 and 65), so the drawn curve shows which of the two
        /// is used.
        /// </summary>
        private static readonly string Xml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Client>
  <GUID>0f8fad5b-d9cb-469f-a165-70867728950e</GUID>
  <Sessions>
    <AudSession CreatedDate=""2021-03-04T10:20:30"">
      <DeviceInfo>
        <DeviceName>AudioStar Pro</DeviceName>
        <Transducers>
          <Transducer GUID=""t-phone""><Name>TDH39</Name><Type>Phone</Type></Transducer>
          <Transducer GUID=""t-bone""><Name>B71</Name><Type>Bone</Type></Transducer>
        </Transducers>
      </DeviceInfo>
      <AudSettings><SymbolSet>USA</SymbolSet><AllowMaskedUnmaskedCohabit>true</AllowMaskedUnmaskedCohabit></AudSettings>
      <AudData>
        <PureToneData>
          <PureToneTest TestType=""HL"">
" + Condition("r-ac", "Right", "AirConductor") + Condition("r-acm", "Right", "AirConductor", true)
  + Condition("l-ac", "Left", "AirConductor") + Condition("l-acm", "Left", "AirConductor", true)
  + Condition("l-bc", "Left", "BoneConductor") + Condition("l-bcm", "Left", "BoneConductor", true)
  + Point(0, "r-ac", 250, 10) + Point(1, "r-ac", 500, 15) + Point(2, "r-ac", 1000, 20) + Point(3, "r-ac", 2000, 25) + Point(4, "r-ac", 4000, 30)
  + Point(5, "r-acm", 1000, 35, 50)
  + Point(6, "l-ac", 250, 40) + Point(7, "l-ac", 500, 45) + Point(8, "l-ac", 1000, 50) + Point(9, "l-ac", 2000, 55) + Point(10, "l-ac", 4000, 60)
  + Point(11, "l-acm", 1000, 65, 70, "<MaskingEarSide>Right</MaskingEarSide>")
  + Point(12, "l-bc", 500, 20, transducer: "t-bone") + Point(13, "l-bcm", 1000, 30, 40, transducer: "t-bone")
  + Point(14, "l-bcm", 2000, 35, 45, transducer: "t-bone") + @"
          </PureToneTest>
        </PureToneData>
      </AudData>
    </AudSession>
  </Sessions>
</Client>";

        private static string Condition(string guid, string ear, string output, bool masked = false)
        {
            // Only masked conditions get the masking signal elements; unmasked ones leave them out
            // entirely rather than writing empty ones.
            var masking = masked ? "<MaskingSignalType>NarrowBandNoise</MaskingSignalType><MaskingSignalOutput>AirConductor</MaskingSignalOutput>" : string.Empty;
            return $@"<AudMeasurementConditions GUID=""{guid}""><EarSide>{ear}</EarSide><StimulusSignalType>PureTone</StimulusSignalType><StimulusSignalPresentationType>Steady</StimulusSignalPresentationType><StimulusSignalOutput>{output}</StimulusSignalOutput><HearingCondition>Unaided</HearingCondition>{masking}</AudMeasurementConditions>
";
        }

        /// <summary>
        /// maskingEar is raw XML inserted as is and is used once, for the left masked point masked
        /// from the right. transducer defaults to the phone, so only the bone points pass it.
        /// </summary>
        private static string Point(int index, string condition, int frequency, int level, int? maskingLevel = null, string maskingEar = "", string transducer = "t-phone")
        {
            // The masking frequency always equals the stimulus frequency. Without a masking level
            // nothing masking-related is written, even if maskingEar is given.
            var masking = maskingLevel.HasValue ? $"{maskingEar}<MaskingFrequency>{frequency}</MaskingFrequency><MaskingLevel>{maskingLevel}</MaskingLevel>" : string.Empty;
            // CreationIndex and the seconds of CreateDate both come from index, padded to two
            // digits (index 5 gives :05), so creation order follows the order of the Point calls.
            return $@"<AudTonePoint CreateDate=""2021-03-04T10:21:{index:00}""><AudMeasConditionGUID>{condition}</AudMeasConditionGUID><CreationIndex>{index}</CreationIndex><StimulusFrequency>{frequency}</StimulusFrequency><StimulusLevel>{level}</StimulusLevel><TonePointStatus>Normal</TonePointStatus>{masking}<TransducerGuid>{transducer}</TransducerGuid></AudTonePoint>
";
        }

        /// <summary>
        /// The sample's pure-tone test with its drawing records built, as the suite has it after
        /// loading a session (the symbol set taken from the session, as the audiogram display does).
        /// </summary>
        public static PureToneDataPureToneTest LoadTest()
        {
            // The XML holds a single session.
            var session = Client.Deserialize(Xml).Sessions.AudSession[0];
            // The symbol set is taken from the session before any drawing points exist.
            new SymbolSet().UpdateSymbolSet(session);
            // Drawing points are built from the tone points, with the device info that declares
            // the transducers the points refer to.
            PureToneData.CreateAudiogramPointFromTonePoint(session.AudData.PureToneData, session.DeviceInfo);
            return session.AudData.PureToneData.PureToneTest[0];
        }
    }
}

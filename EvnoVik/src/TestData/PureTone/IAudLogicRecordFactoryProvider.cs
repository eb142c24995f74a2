/*
 * Supplies IAudLogicRecordFactory instances, chosen either by an index with isHFPhone and
 * vibrotactile flags, or built from an existing AudTonePointRecord.
 */
namespace EvnoVik.TestData.PureTone {
  public interface IAudLogicRecordFactoryProvider {
    IAudLogicRecordFactory GetCreateAudLogicRecordByToneConditionFactory(int index, bool isHFPhone, bool vibrotactile);
    IAudLogicRecordFactory GetCreateAudLogicRecordFromAudTonePointRecordFactory(AudTonePointRecord rd, bool isHfPhone);
  }
}

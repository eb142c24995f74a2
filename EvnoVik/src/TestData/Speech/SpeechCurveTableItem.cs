using System.Collections.Generic;
using System.Linq;

namespace EvnoVik.TestData.Speech
{
    /// <summary>
    /// Provides generic utilities for managing a curve on a speech audiogram with rollover and PB information,
    /// including the maximum and minimum performance values.
    /// </summary>
    /// <typeparam name="TDataItem">The type of data item used in the speech audiogram, derived from SpeechAudiogramDataItem.</typeparam>
    public class GenericSpeechCurveItem<TDataItem> where TDataItem : SpeechAudiogramDataItem
    {
        protected readonly List<TDataItem> DataItemsList;

        public string WordlistName { get; protected set; } = string.Empty;

        /// <summary>
        /// The curve's GUID is taken from the first item, and every later item must match it.
        /// </summary>
        public GenericSpeechCurveItem(TDataItem item)
        {
            SpeechMeasurementGuid = item.SpeechPointsRecord.SpeechMeasConditionGUID;
            DataItemsList = new List<TDataItem> { item };
        }

        public IEnumerable<TDataItem> DataItems => DataItemsList;

        public string SpeechMeasurementGuid { get; }
        public int PbMax { get; protected set; }
        public int PbMin { get; protected set; }
        public int RiIndex { get; protected set; }
        public bool HasRollover { get; protected set; }
        /// <summary>
        /// The list is seeded in the constructor, so it is never empty here; the Both fallback is
        /// defensive.
        /// </summary>
        public EarSide EarSide => DataItemsList.Any() ? DataItemsList[0].SpeechMeasConditionsRecord.EarSide : EarSide.Both;

        public void AddDataItem(TDataItem dataItem)
        {
            // A GUID mismatch throws, so points from different conditions are never mixed in one
            // curve.
            if (!SpeechMeasurementGuid.Equals(dataItem.SpeechPointsRecord.SpeechMeasConditionGUID))
            {
                throw new System.Exception("error adding data point to wrong curve");
            }

            DataItemsList.Add(dataItem);
            // Sorting after every add keeps the highest stimulus level first, whatever the insert
            // order. Equal levels compare as 0 and may end up in any order.
            DataItemsList.Sort(SpeechAudiogramDataItem.CompareStimulusLevelDecreasing);
        }

        public void Load(SpeechCurveRecord curveData)
        {
            PbMin = curveData.PbMin;
            PbMax = curveData.PbMax;
            RiIndex = curveData.RollOverIndex;
            WordlistName = curveData.WordlistName;
            // HasRollover becomes true whenever rollover data is loaded, whatever PbMin, PbMax or
            // RiIndex hold.
            HasRollover = true;
        }
    }

    /// <summary>
    /// Represents a basic speech audiogram curve item, utilizing the foundational structure
    /// implemented by the GenericSpeechCurveItem class to display and manage curve-related data.
    /// </summary>
    public class BasicSpeechAudiogramCurveItem : GenericSpeechCurveItem<SpeechAudiogramDataItem>
    {
        public BasicSpeechAudiogramCurveItem(SpeechAudiogramDataItem item) : base(item)
        {
        }
    }
}

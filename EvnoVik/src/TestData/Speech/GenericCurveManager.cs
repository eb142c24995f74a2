/*
 * Groups speech data items into curves keyed by the measurement-condition GUID of each point, then
 * attaches saved curve records to those curves. Initialize must run first. It passes each item
 * whose test type defines a curve to the protected Load, which either creates a curve through the
 * subclass factory for a new GUID or appends the item to the existing curve. The public Load
 * copies a curve record onto the matching curve and lists that curve in RolloverTableData. A
 * record whose GUID has no curve yet is reported to LogError and dropped.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvnoVik.TestData.Speech
{
    public abstract class GenericCurveManager<TCurveItem, TDataItem>
      where TCurveItem : GenericSpeechCurveItem<TDataItem>
      where TDataItem : SpeechAudiogramDataItem
    {
        protected readonly List<TCurveItem> rolloverTableItems = new List<TCurveItem>();
        protected Dictionary<string, TCurveItem> CurveItems { get; } = new Dictionary<string, TCurveItem>();

        public IEnumerable<TCurveItem> RolloverTableData => rolloverTableItems;

        public bool ContainsKey(string key)
        {
            return CurveItems.ContainsKey(key);
        }

        public IEnumerable<TDataItem> DataItems(string key)
        {
            return ContainsKey(key) ? CurveItems[key].DataItems : Enumerable.Empty<TDataItem>();
        }

        public void Initialize(List<TDataItem> dataItems)
        {
            foreach (var speechItem in dataItems.Where(x => x.SpeechTestType.DefinesCurve()))
            {
                Load(speechItem);
            }
        }

        public void Load(SpeechCurveRecord curveData)
        {
            if (!ContainsKey(curveData.SpeechMeasConditionGUID))
            {
                LogError($"Error loading curveData for ({curveData.SpeechMeasConditionGUID}). Curve not found.");
                return;
            }

            var curveItem = CurveItems[curveData.SpeechMeasConditionGUID];
            curveItem.Load(curveData);
            // The list is not checked for duplicates, so loading the same record twice lists the
            // curve twice.
            rolloverTableItems.Add(curveItem);
        }

        protected abstract TCurveItem CreateCurveItem(TDataItem speechItem);

        protected void Load(TDataItem speechItem)
        {
            var speechMeasConditionsGuid = speechItem.SpeechPointsRecord.SpeechMeasConditionGUID;
            if (CurveItems.ContainsKey(speechMeasConditionsGuid))
            {
                CurveItems[speechMeasConditionsGuid].AddDataItem(speechItem);
            }
            else
            {
                TCurveItem curveItem = CreateCurveItem(speechItem);
                CurveItems.Add(speechMeasConditionsGuid, curveItem);
            }
        }

        /// <summary>
        /// This is empty by default, so dropped curve records go unreported unless a subclass
        /// overrides it.
        /// </summary>
        protected virtual void LogError(string message)
        {
        }
    }
}

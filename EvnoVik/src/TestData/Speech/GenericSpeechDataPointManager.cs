/*
 * Turns a session's speech test records into data items and fills the SRT, MCL and UCL threshold
 * lists, the left and right status tables and the curve manager. LoadSpeechAudiogramData is the
 * entry point. It creates one item per result point through the abstract CreateDataItem,
 * initialises the curve manager, and keeps a date-ordered linked list of items. The threshold
 * lists are matched against that linked list and the curve records are loaded after it is filled.
 * Subclasses provide the curve manager and the item factory, and can override the empty logging
 * and add, delete and table-update hooks. The lists are only ever appended to or replaced entry by
 * entry, never cleared, so a second load adds to the earlier results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvnoVik.TestData.Speech
{
    public abstract class GenericSpeechDataPointManager<TCurveManager, TCurveItem, TDataItem>
        where TCurveManager : GenericCurveManager<TCurveItem, TDataItem>
        where TCurveItem : GenericSpeechCurveItem<TDataItem>
        where TDataItem : SpeechAudiogramDataItem
    {
		#region PrivateVariables
		/// <summary>
		/// Holds every loaded item, used to find candidate matches for thresholds. It is filled by
		/// adding each date-sorted item at the front, so it runs in the reverse of the sorted
		/// order.
		/// </summary>
		protected readonly LinkedList<TDataItem> OrderedSpeechDataItems = new LinkedList<TDataItem>();
		/// <summary>
		/// Air conductor and insert phone are treated as the same output when matching conditions.
		/// </summary>
		protected readonly List<SignalOutputTypeDevice> AcOrInsertSignalOutputTypes = new List<SignalOutputTypeDevice>
	    {
		    SignalOutputTypeDevice.AirConductor,
		    SignalOutputTypeDevice.InsertPhone
	    };
	    #endregion

        #region Properties
        public List<TDataItem> SrtData { get; } = new List<TDataItem>();

	    public List<TDataItem> MclData { get; } = new List<TDataItem>();

	    public List<TDataItem> UclData { get; } = new List<TDataItem>();

	    public List<TDataItem> LeftTableData { get; } = new List<TDataItem>();

	    public List<TDataItem> RightTableData { get; } = new List<TDataItem>();

	    protected TCurveManager CurveManagerInternal;

		/// <summary>
		/// Creates the curve manager on first use and reuses that instance afterwards.
		/// </summary>
		public TCurveManager CurveManager => CurveManagerInternal ?? (CurveManagerInternal = CreateCurveManager());

		protected abstract TCurveManager CreateCurveManager();

        protected abstract TDataItem CreateDataItem(AudSessionAudData audData, SpeechDataSpeechTest test, SpeechMeasConditionsRecord conditions, SpeechPointsRecord speechResult);
       
        #endregion

        #region Public Method(s)

        /// <summary>
        /// Returns null when there is no speech test data. The item list is sorted and the linked
        /// list is filled before the threshold steps, because threshold matching searches that
        /// linked list.
        /// </summary>
        public List<TDataItem> LoadSpeechAudiogramData(AudSessionAudData audData, int? rowCount = null)
	    {
		    if (audData?.SpeechData?.SpeechTest == null)
		    {
			    return null;
		    }

			//Loads each dp associated to the recs into a SpeechDataItem
		    List<TDataItem> speechDiList = GetSpeechDataItems(audData, CreateDataItem, LogError, LogErrorException);

		    // The curve manager is initialised with the items before they are sorted.
		    CurveManager.Initialize(speechDiList);

		    speechDiList.Sort(SpeechAudiogramDataItem.CompareDates);
			speechDiList.ForEach(d => OrderedSpeechDataItems.AddFirst(d));

            //Load SRT dps into SrtData
            List<TDataItem> srtItems = speechDiList.Where(d => d.SpeechDataSpeechTest.TestType == SpeechTestType.SRT).ToList();
		    if (srtItems.Any())
		    {
			    ProcessDataItems(srtItems, SrtData);
		    }

			//Load MCL dps into MclData
			List<TDataItem> mclItems = speechDiList.Where(d => d.SpeechDataSpeechTest.TestType == SpeechTestType.MCL).ToList();
		    if (mclItems.Any())
		    {
			    ProcessDataItems(mclItems, MclData);
		    }

            //Load UCL dps into UclData
            List<TDataItem> uclItems = speechDiList.Where(d => d.SpeechDataSpeechTest.TestType == SpeechTestType.UCL).ToList();
		    if (uclItems.Any())
		    {
			    ProcessDataItems(uclItems, UclData);
		    }

            //Load curves
            foreach (SpeechDataSpeechTest sdst in audData.SpeechData.SpeechTest)
            {
                // Only WRS and SRS tests define curves. DefinesCurve throws for an unlisted test
                // type, and that exception leaves this method.
                if (sdst.TestType.DefinesCurve())
                {
                    if (sdst.SpeechResultCurve != null)
                    {
                        foreach (SpeechCurveRecord rec in sdst.SpeechResultCurve)
                        {
	                        CurveManager.Load(rec);
                        }
                    }
                }
            }

			// rowCount limits each side on its own; for example, 3 gives at most 3 Left items and
			// 3 items of any other ear side. Any ear side other than Left goes to the right table.
			IEnumerable<TDataItem> leftData = rowCount == null ? speechDiList.Where(d => d.EarSide == EarSide.Left) : speechDiList.Where(d => d.EarSide == EarSide.Left).Take((int)rowCount);
		    IEnumerable<TDataItem> rightData = rowCount == null ? speechDiList.Where(d => d.EarSide != EarSide.Left) : speechDiList.Where(d => d.EarSide != EarSide.Left).Take((int)rowCount);
			LoadStatusTable(LeftTableData, leftData);
		    LoadStatusTable(RightTableData, rightData);

			return speechDiList;
        }

		/// <summary>
		/// This is a lazy iterator, so nothing, including a null audData, is looked at until the
		/// result is enumerated. It yields the GUID of every condition of every test with the given
		/// type.
		/// </summary>
		public static IEnumerable<string> GetCurveIds(SpeechTestType testType, AudSessionAudData audData)
	    {
		    IEnumerable<SpeechDataSpeechTest> tests = audData.SpeechData.SpeechTest.Where(t => t.TestType == testType);
		    foreach (SpeechDataSpeechTest test in tests)
		    {
			    foreach (SpeechMeasConditionsRecord condition in test.SpeechMeasurementConditions)
			    {
				    yield return condition.GUID;
			    }
		    }
	    }

        #endregion

        #region Protected Methods

	    protected virtual void OnSpeechItemAdded(TDataItem item)
	    {
			
	    }
	    protected virtual void OnSpeechItemDeleted(TDataItem item)
	    {

	    }

	    protected virtual void LogInfoException(string message, Exception e)
	    {
	    }
	    protected virtual void LogErrorException(string message, Exception e)
	    {
	    }
	    protected virtual void LogError(string message)
	    {
	    }
		#endregion

		#region Static Methods 

		//Loops through each DataPoint in each SpeechData Test and creates a SpeechDataItem for each, adding it to a list
		protected static List<TDataItem> GetSpeechDataItems(AudSessionAudData audData, Func<AudSessionAudData, SpeechDataSpeechTest, SpeechMeasConditionsRecord, SpeechPointsRecord, TDataItem> createItemFunc, Action<string> errorLoggingAction = null, Action<string, Exception> exceptionLoggingAction = null)
		{
			// Returns null when there are no tests, unlike an empty list when tests exist but have
			// no points.
			List<SpeechDataSpeechTest> testRecs = audData?.SpeechData?.SpeechTest;
			if (testRecs == null)
			{
				return null;
			}

			List<TDataItem> returnList = new List<TDataItem>();

			foreach (var speechSdst in testRecs)
			{
				foreach (var speechPoint in speechSdst.SpeechResultPoint)
				{
					// A point is linked to its condition by GUID within the same test only. With
					// no match the point is skipped, and it is logged only if an error logger was
					// passed.
					SpeechMeasConditionsRecord condition = speechSdst.SpeechMeasurementConditions.FirstOrDefault(x => x.GUID == speechPoint.SpeechMeasConditionGUID);

					if (condition == null)
					{
						if (errorLoggingAction != null)
						{
							errorLoggingAction($"No corresponding SpeechMeasurementCondition for speechResult. Looking for {speechPoint.SpeechMeasConditionGUID}");
						}
					}
					else
					{
						// An exception from the item factory drops only that point and the loop
						// continues with the rest.
						try
						{
							TDataItem speechDi = createItemFunc(audData, speechSdst, condition, speechPoint);
							returnList.Add(speechDi);
						}
						catch (Exception e)
						{
							if (exceptionLoggingAction != null)
							{
								exceptionLoggingAction("Error creating SpeechAudiogramDataItem. Item not loaded", e);
							}
						}
					}
				}
			}
			return returnList;
		}

		//Calls ProcessDataItem on each DataItem in the list.  If there is a corresponding matching item, it will be replaced by the later match (so that we get the thresholdIdx from the later one)
	    protected void ProcessDataItems(IEnumerable<TDataItem> dataItemsForTestType, List<TDataItem> allDataItems)
	    {
		    foreach (TDataItem di in dataItemsForTestType)
		    {
				ProcessDataItem(di, allDataItems);
		    }
	    }

	    //Adds the SRT/MCL/UCL item to the matching Test data table. Replaces corresponding/matching item if necessary.
	    protected void ProcessDataItem(TDataItem newItem, List<TDataItem> sdiList)
	    {
		    try
		    {
			    // Every non-SRT type, UCL included, uses the MCL/UCL condition rules.
			    IEnumerable<TDataItem> matchingDataItems = newItem.SpeechDataSpeechTest.TestType == SpeechTestType.SRT ? GetMatchingSrtDataItems(newItem) : GetMatchingMclOrUclDataItems(newItem);
			    TDataItem sdiNew = matchingDataItems.ToList()[0];

				//Find the match in the list, if there is one
				TDataItem matchingSdiInList = GetMatchingItemForSrtMclUcl(sdiNew, sdiList);
				
			    if (matchingSdiInList == null) //There was no match
			    {
				    sdiList.Add(sdiNew);
					OnSpeechItemAdded(sdiNew);
				}
				else if (matchingSdiInList.Equals(sdiNew)) //There was a match but it's the same existing item
			    {
				    return;
			    }
			    else //There was a match, it's different, so remove it in favour of the new one
			    {
					sdiList.Remove(matchingSdiInList);
					OnSpeechItemDeleted(matchingSdiInList);
					sdiList.Add(sdiNew);
					OnSpeechItemAdded(sdiNew);
				}
		    }
		    catch (Exception e)
		    {
				LogInfoException("Error processing MCL/UCL/SRT item", e);
			}
	    }

	    /// <summary>
	    /// A normal item matches the first non-black-short-form entry with the same LevelTestKey. A
	    /// black short-form item tries its right, then left, then both-ear keys against black
	    /// short-form entries only, and takes the first that finds something. It returns null when
	    /// nothing matches.
	    /// </summary>
	    protected static TDataItem GetMatchingItemForSrtMclUcl(TDataItem itemToFind, List<TDataItem> itemList)
	    {
		    TDataItem matchingItemForThreshold;
		    if (itemToFind.IsBlackSF == false)
		    {
			    matchingItemForThreshold = itemList.FirstOrDefault(d => d.LevelTestKey.Equals(itemToFind.LevelTestKey) && d.IsBlackSF == false);
		    }
		    else //black short form
		    {
			    TDataItem matchingBlackRight = itemList.FirstOrDefault(d => d.LevelTestKey.Equals(itemToFind.RightBlackLevelTestKey) && d.IsBlackSF);
			    TDataItem matchingBlackLeft = itemList.FirstOrDefault(d => d.LevelTestKey.Equals(itemToFind.LeftBlackLevelTestKey) && d.IsBlackSF);
			    TDataItem matchingBlackBoth = itemList.FirstOrDefault(d => d.LevelTestKey.Equals(itemToFind.BothBlackLevelTestKey) && d.IsBlackSF);

			    matchingItemForThreshold = matchingBlackRight ?? matchingBlackLeft ?? matchingBlackBoth;
		    }
            return matchingItemForThreshold;
	    }

	    /// <summary>
	    /// Keeps linked-list items whose condition record is in the matching set and whose black
	    /// short-form flag equals the item's, then sorts them by rising stimulus level, so the
	    /// first element has the lowest level.
	    /// </summary>
	    protected IEnumerable<TDataItem> GetMatchingDataItems(TDataItem dataItem, SpeechTestType speechTestType)
	    {
		    List<SpeechMeasConditionsRecord> measurementConditions = speechTestType == SpeechTestType.SRT ? GetMatchingMeasurementConditionsForSrt(dataItem) : GetMatchingMeasurementConditionsForMclUcl(dataItem);
			List<TDataItem> returnList = OrderedSpeechDataItems.Where(d => measurementConditions.Contains(d.SpeechMeasConditionsRecord) && (d.IsBlackSF == dataItem.IsBlackSF)).ToList();

		    if (returnList.Any())
		    {
			    returnList.Sort(SpeechAudiogramDataItem.CompareStimulusLevelIncreasing);
		    }
		    return returnList;
	    }

		//Return the sorted SpeechSrts (SpeechDataItem objects that are SRT Test types) that match
		protected IEnumerable<TDataItem> GetMatchingSrtDataItems(TDataItem sdi)
	    {
		    return GetMatchingDataItems(sdi, SpeechTestType.SRT);
	    }

	    //Return the sorted SpeechMCL (SpeechDataItem objects that are MCL Test types) that match
	    protected IEnumerable<TDataItem> GetMatchingMclOrUclDataItems(TDataItem sdi)
	    {
		    return GetMatchingDataItems(sdi, SpeechTestType.MCL);
	    }

		protected virtual void NotifySpeechTableDataUpdated(List<TDataItem> tableData)
	    {

	    }
		#endregion

		#region Private Method(s)

		/// <summary>
		/// A condition matches when it has the same hearing condition, an equivalent output, the
		/// same masking-specified flag and masking type, and the same ear unless the item is black
		/// short-form. For example, an InsertPhone item matches an AirConductor condition, but a
		/// bone item needs an exact output match.
		/// </summary>
		private List<SpeechMeasConditionsRecord> GetMatchingMeasurementConditionsForSrt(TDataItem sdi)
	    {
		    SpeechMeasConditionsRecord condition = sdi.SpeechMeasConditionsRecord;
		    List<SpeechMeasConditionsRecord> conditions = new List<SpeechMeasConditionsRecord>();

		    foreach (SpeechMeasConditionsRecord c in sdi.SpeechDataSpeechTest.SpeechMeasurementConditions)
		    {
			    bool hearingConditionMatches = c.HearingCondition == condition.HearingCondition;
			    bool outputSignalMatches = AcOrInsertSignalOutputTypes.Contains(condition.StimulusSignalOutput)
				    ? AcOrInsertSignalOutputTypes.Contains(c.StimulusSignalOutput)
				    : (c.StimulusSignalOutput == condition.StimulusSignalOutput);
			    bool hasNoChanelTypeMatches = c.MaskingSignalTypeSpecified == condition.MaskingSignalTypeSpecified;
			    bool hasNoMaskingTypeMatches = c.MaskingSignalType == condition.MaskingSignalType;
			    bool isBlackSfOrEarSideMatches = sdi.IsBlackSF || sdi.EarSide == c.EarSide;
			    if (hearingConditionMatches &&
			        outputSignalMatches &&
			        hasNoChanelTypeMatches &&
			        hasNoMaskingTypeMatches &&
			        isBlackSfOrEarSideMatches)
			    {
				    conditions.Add(c);
			    }
		    }
		    return conditions;
	    }

	    /// <summary>
	    /// Same as the SRT rules but without the masking checks; ear side must still match unless
	    /// the item is black short-form.
	    /// </summary>
	    private List<SpeechMeasConditionsRecord> GetMatchingMeasurementConditionsForMclUcl(TDataItem sdi)
	    {
		    //matching devices but not masking or ear
		    SpeechMeasConditionsRecord condition = sdi.SpeechMeasConditionsRecord;
		    List<SpeechMeasConditionsRecord> conditions = new List<SpeechMeasConditionsRecord>();

		    foreach (SpeechMeasConditionsRecord c in sdi.SpeechDataSpeechTest.SpeechMeasurementConditions)
		    {
			    bool hearingConditionMatches = c.HearingCondition == condition.HearingCondition;
			    bool outputSignalMatches = AcOrInsertSignalOutputTypes.Contains(condition.StimulusSignalOutput) ? AcOrInsertSignalOutputTypes.Contains(c.StimulusSignalOutput) : (c.StimulusSignalOutput == condition.StimulusSignalOutput);
			    bool isBlackSfOrEarSideMatches = sdi.IsBlackSF || sdi.EarSide == c.EarSide;
				if (hearingConditionMatches &&
				    outputSignalMatches && 
				    isBlackSfOrEarSideMatches
				   )
				{
					conditions.Add(c);
				}
			}
			return conditions;
		}

	    /// <summary>
	    /// Materialises the new data before appending, then fires the update hook once with the
	    /// whole table.
	    /// </summary>
	    private void LoadStatusTable(List<TDataItem> tableData, IEnumerable<TDataItem> newData)
	    {
		    foreach (TDataItem di in newData.ToList())
		    {
			    tableData.Add(di);
		    }

		    //Send notification of data updated
		    NotifySpeechTableDataUpdated(tableData);
	    }
		#endregion
    }
}

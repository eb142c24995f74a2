/*
 * Provides the cached property-name strings for change notification and the confirm-then-delete
 * workflow for tests in the current Session. Each Delete method gathers matching tests from
 * Session and returns after LogTestDeleteFailure when none match. Otherwise it builds a
 * confirmation text and hands a DeleteSessionTests continuation to AskBeforeDoing, and it logs a
 * summary only when that call returns true. DeleteSessionTests clears the selection if needed,
 * removes the tests, then reselects a test within the current test family. The rest picks a probe
 * tone from wideband tests, shuts down device watchers and the COM port manager, and toggles the
 * ignoreTymp flag.
 */
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Screens.MainScreen;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Otoscopy;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using JetBrains.Annotations;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
  /// <summary>
  /// The current configuration of the application and the current application state.
  /// </summary>
  /// <remarks>
  /// Because this is a domain entity, it is highly unlikely that the UI should be modifying the many
  /// of the properties of this class. This is an interesting variation on the Model/View/ViewModel pattern
  /// — because the UI updates our domain (not the other way around!) we never modify domain entities from
  /// the UI... rather we modify a "ScreenState" object.... and because this is a domain entity, that notion
  /// would make no sense.
  /// </remarks>
  public partial class MainOffice : NotifyPropertyChanged, IMainOffice
  {
    //// Logging instance
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Cached no-op delegate, so one static instance serves wherever an empty Action is needed.
    /// </summary>
    private static readonly Action DoNothingAction = () => { };

    /// <summary>
    /// Each name is taken from a lambda over the property, so renaming a property breaks the build
    /// instead of silently leaving a stale string; all are computed once when the type initializes.
    /// </summary>
    public static readonly String AudiometerPropertyName = GetPropertyName(x => x.Audiometer);
    public static readonly String TympanometerPropertyName = GetPropertyName(x => x.Tympanometer);
    public static readonly String OaeScreenerPropertyName = GetPropertyName(x => x.OaeScreener);
    public static readonly String CurrentClinicalSessionInfoPropertyName = GetPropertyName(x => x.CurrentClinicalSessionInfo);
    public static readonly String CurrentGeneralSessionInfoPropertyName = GetPropertyName(x => x.CurrentGeneralSessionInfo);
    public static readonly String CurrentTestFamilyPropertyName = GetPropertyName(x => x.CurrentTestFamily);
    public static readonly String CurrentSelectedTestPropertyName = GetPropertyName(x => x.CurrentSelectedTest);
    public static readonly String ExaminerNamePropertyName = GetPropertyName(x => x.ExaminerName);
    public static readonly String LocationNamePropertyName = GetPropertyName(x => x.LocationName);
    public static readonly String ReliabilityPropertyName = GetPropertyName( x => x.Reliability);
    public static readonly String PhysicianNamePropertyName = GetPropertyName(x => x.PhysicianName);
    public static readonly String IsPrimaryEarFirstPropertyName = GetPropertyName(x => x.IsPrimaryEarFirst);
    public static readonly String IsAudiogramDualGraphViewPropertyName = GetPropertyName(x => x.IsAudiogramDualGraphView);
    public static readonly String IsTympanogramDualGraphViewPropertyName = GetPropertyName(x => x.IsTympanogramDualGraphView);
    public static readonly String IsCounselModePropertyName = GetPropertyName(x => x.IsCounselMode);
    public static readonly String IsPatientSelectionPropertyName = GetPropertyName(x => x.IsPatientSelection);
    public static readonly String PatientPropertyName = GetPropertyName(x => x.Patient);
    public static readonly String PrimaryEarPropertyName = GetPropertyName(x => x.PrimaryEar);
    public static readonly String RepositoryPropertyName = GetPropertyName( x => x.Repository);
    public static readonly String ConfigurationRepositoryPropertyName = GetPropertyName(x => x.ConfigurationRepository);
    public static readonly String SessionPropertyName = GetPropertyName(x => x.Session);
    public static readonly String CanceledNewPatientSessionActionPropertyName = GetPropertyName(x => x.CanceledNewPatientSessionAction);


    /// <summary>
    /// Deletes every WideBandTympanometry in the session after confirmation, regardless of ear or
    /// probe tone.
    /// </summary>
    public void DeleteWideBandTympTests()
    {
	    var registeredTests = Session.FindTests<WideBandTympanometry>().ToList();
	    // The list is upcast to Test so the continuation passes the same element type that the
	    // other delete methods use.
	    var allTests = registeredTests.Select(test => test as Test).ToList();
	    var testName = Resources.WBTympanometryUpperCasePhrase;
	    var confirmationMessage = string.Format(Resources.AreYouSureDeleteTestsPhrase, testName);
	    // The count is fixed here from the list captured above, so the logged number matches the
	    // tests handed to the continuation.
	    var summaryMsg = string.Format("{0} {1} tests deleted", allTests.Count, testName);

	    // With nothing to delete the user is never prompted; only a failure entry is logged.
	    if (!allTests.Any())
	    {
		    LogTestDeleteFailure(testName);
		    return;
	    }

	    // Deletion runs only through AskBeforeDoing, so nothing is removed unless that call runs
	    // the continuation; the summary is logged only when it returns true.
	    Action continuation = () => DeleteSessionTests(allTests);
	    if (AskBeforeDoing(continuation, Resources.DeleteTestsMessageBoxTitle, confirmationMessage))
		    Logger.Info(summaryMsg);
	    
    }

    /// <summary>
    /// A null type or any type other than the two multi-frequency types returns silently; both
    /// accepted types lead to the same search for MultiHzTympanometry.
    /// </summary>
    public void DeleteMultiHzTests(Type testType)
    {
	    if (testType == null)
		    return;
	    if (testType != typeof(MultiHzTympanometry) && testType != typeof(MultiHzStandardTympanometry))
		    return;
	    var registeredTests = Session.FindTests<MultiHzTympanometry>().ToList();
	    var allTests = registeredTests.Select(test => test as Test).ToList();
	    var testName = Resources.MultiHzTympanogramViewNamePhrase;

	    if (!allTests.Any())
	    {
		    LogTestDeleteFailure(testName);
		    return;
	    }

	    var confirmationMessage = string.Format(Resources.AreYouSureDeleteTestsPhrase, testName);
	    var summaryMsg = string.Format("{0} {1} tests deleted", allTests.Count, testName);

	    Action continuation = () =>
	    {
		    DeleteSessionTests(allTests);
		};
	    if (AskBeforeDoing(continuation, Resources.DeleteTestsMessageBoxTitle, confirmationMessage))
		    Logger.Info(summaryMsg);
    }

    /// <summary>
    /// Deletes reflex tests of the family chosen by the tab's TestType that match the given probe
    /// tone; a tab that is not TympanometryTabViewData, or has a null MyType, does nothing.
    /// </summary>
    public void DeleteReflexTests(TabViewData tabView, ProbeTone probeTone)
    {
	    var viewType = tabView as TympanometryTabViewData;
	    if (viewType?.MyType == null)
		    return;
	    var tests = new List<Test>();
	    var confirmationMessage = string.Empty;
	    var summaryMsg = string.Empty;
	    var testName = string.Empty;

	    // A TestType matching none of the cases leaves tests empty and testName empty, so control
	    // falls through to the failure log below.
	    switch (viewType.TestType)
	    {
		    case TympanometryTestTypes.Threshold:
			    // The exact-type check keeps ReflexGrowthTympanometry instances out of the
			    // threshold set, so growth tests are removed only through the Growth case; static
			    // Equals also copes with a null ProbeTone.
			    Predicate<ReflexThresholdTympanometry> byTypeAndProbeTone = x => x.GetType() != typeof(ReflexGrowthTympanometry)
						    && Equals(x.ProbeTone, probeTone);
			    tests = Session.FindTests(byTypeAndProbeTone).Select(test => test as Test).ToList();
			    testName = Resources.ReflexThresholdPhrase;
			    confirmationMessage = string.Format(Resources.AreYouSureDeleteTestsForProbeTonePhrase, testName, probeTone.LinguaFranca);
			    summaryMsg = string.Format("{0} {1} tests ({2}) deleted", tests.Count, testName, probeTone.LinguaFranca);
			    break;
		    case TympanometryTestTypes.Growth:
				Predicate<ReflexGrowthTympanometry> byTypeAndProbeTone2 = x => Equals(x.ProbeTone, probeTone);
			    tests = Session.FindTests(byTypeAndProbeTone2).Select(test => test as Test).ToList();
			    testName = Resources.ReflexPhrase;
			    confirmationMessage = string.Format(Resources.AreYouSureDeleteTestsForProbeTonePhrase, testName, probeTone.LinguaFranca);
			    summaryMsg = string.Format("{0} {1} tests ({2}) deleted", tests.Count, testName, probeTone.LinguaFranca);
			    break;
		    case TympanometryTestTypes.Decay:
				Predicate<DecayTympanometry> byTypeAndProbeTone3 = x => Equals(x.ProbeTone, probeTone);
			    tests = Session.FindTests(byTypeAndProbeTone3).Select(test => test as Test).ToList();
			    testName = Resources.ReflexDecayPhrase;
			    confirmationMessage = string.Format(Resources.AreYouSureDeleteTestsForProbeTonePhrase, testName, probeTone.LinguaFranca);
			    summaryMsg = string.Format("{0} {1} tests ({2}) deleted", tests.Count, testName, probeTone.LinguaFranca);
			    break;
		    // ARLT tests are still filtered by probe tone, but unlike the other cases the
		    // confirmation and summary texts leave the tone out.
		    case TympanometryTestTypes.Arlt:
				Predicate<ArltTympanometry> byTypeAndProbeTone4 = x => Equals(x.ProbeTone, probeTone);
			    tests = Session.FindTests(byTypeAndProbeTone4).Select(test => test as Test).ToList();
			    testName = Resources.ReflexARLTPhrase;
			    confirmationMessage = string.Format(Resources.AreYouSureDeleteTestsPhrase, testName);
			    summaryMsg = string.Format("{0} {1} tests deleted", tests.Count, testName);
			    break;
	    }
		
	    if (!tests.Any())
	    {
		    LogTestDeleteFailure(testName);
		    return;
	    }
	    
	    Action continuation = () =>
	    {
		    DeleteSessionTests(tests);
	    };
	    if (AskBeforeDoing(continuation, Resources.DeleteTestsMessageBoxTitle, confirmationMessage))
		    Logger.Info(summaryMsg);
    }

    /// <summary>
    /// Works only when the current selection is an OAE screener test, and deletes every OAE test
    /// sharing its instrument serial number, protocol and calendar day.
    /// </summary>
    public void DeleteOaeTest()
    {
	    var currentOaeTest = CurrentSelectedTest as OAEScreenerTest;
	    if (currentOaeTest == null)
		    return;

	    // Comparing CreationDate.Date ignores the time, so a test at 09:00 and one at 17:30 on the
	    // same day both match.
	    var tests = Session.FindTests<OAEScreenerTest>(x => x.InstrumentSerialNo == currentOaeTest.InstrumentSerialNo && Equals(x.Protocol, currentOaeTest.Protocol)
		    && x.CreationDate.Date == currentOaeTest.CreationDate.Date);

	    if (!tests.Any())
	    {
		    LogTestDeleteFailure(currentOaeTest.Protocol);
		    return;
	    }

	    // The confirmation lists protocol, date and serial number on separate lines so the user
	    // sees which group is about to be removed.
	    var confirmationMessage = Resources.AreYouSureDeleteOaeTestsPhrase
		    + "\n\n" + Resources.ProtocolPhrase + ": " + currentOaeTest.Protocol
		    + "\n" + Resources.TestDatePhrase + ": " + currentOaeTest.CreationDate.ToShortDateString()
		    + "\n" + Resources.InstrumentSNPhrase + ": " + currentOaeTest.InstrumentSerialNo;
	    Action continuation = () => DeleteSessionTests(tests);
	    if (AskBeforeDoing(continuation, Resources.DeleteTestsMessageBoxTitle, confirmationMessage))
		    Logger.Info(string.Format("{0} OAE tests (Protocol {1}, TestDate {2}) deleted",
			    tests.Count, currentOaeTest.Protocol, currentOaeTest.CreationDate.ToShortDateString()));
    }

    /// <summary>
    /// Deletes all otoscopy tests in the session, not just the selected one.
    /// </summary>
    public void DeleteOtoscopyTest()
    {
	    var tests = Session.FindTests<Otoscopy>().ToList();
	    if (!tests.Any())
	    {
		    LogTestDeleteFailure(Resources.OtoscopePhrase);
		    return;
	    }
	    // Only the first test's date and time are recorded, and they are used only in the log
	    // entry.
	    var testDate = tests.First().CreationDate.ToShortDateString() + " " + tests.First().CreationDate.ToLongTimeString();
	    var confirmationMessage = string.Format(Resources.AreYouSureDeleteTestsPhrase, Resources.OtoscopyPhrase);

		Action continuation = () => DeleteSessionTests(tests);
	    if (AskBeforeDoing(continuation, Resources.DeleteTestsMessageBoxTitle, confirmationMessage))
		    Logger.Info(string.Format("{0} {1} tests, Test Date {2} deleted",
			    tests.Count, Resources.OtoscopyPhrase, testDate));
    }

    /// <summary>
    /// Shared by every delete method and run only after the user confirms.
    /// </summary>
    private void DeleteSessionTests<T>(IEnumerable<T> testsToDelete) where T : Test
    {
	    // if we are about to delete the currently selected test, signal this with null
	    if (testsToDelete.Contains(CurrentSelectedTest))
		    CurrentSelectedTest = null;
	    // Clearing the selection before this call means CurrentSelectedTest never refers to a test
	    // that is no longer in Session.
	    Session.Remove(testsToDelete);
	    // determine test to select after deletion: if any tests having same type left, select first of them, if not - try to select any test
	    var testFamily = CurrentTestFamily;
	    // The replacement is looked up in the battery left after removal, keyed by the family read
	    // just before.
	    var currentTest = GetTestFromTestBattery(Session.Tests, testFamily, false);
	    SetCurrentTest(currentTest, testFamily);
    }

    /// <summary>
    /// Find the probe tone if there is one, supporting up to 2 wbt tests. One on the left ear, one on the right ear.
    /// If non exist, return default probe tone. If two probe tones exist that do not match, return default probe tone.
    /// </summary>
    /// <returns></returns>
    public ProbeTone FindWBFirstEnabledOrDefaultProbeTone()
    {
	    // Starts at the default and changes only when exactly one wideband test exists, or two
	    // with the same tone, and that tone is 226, 678, 800 or 1000.
	    var probeToneToView = Enumeration<ProbeTone>.DefaultValue;

	    var wBTympanometryTests = new List<WideBandTympanometry>();

	    // Reads the session through the Instance singleton rather than this object; a null session
	    // or an empty test list yields the default.
	    var allTests = Instance.Session?.Tests;
	    if ((allTests != null) && allTests.Any())
	    {
		    foreach (var t in Instance.Session.Tests)
		    {
			    if (t is WideBandTympanometry)
			    {
				    var wbt = t as WideBandTympanometry;
				    wBTympanometryTests.Add(wbt);
			    }
		    }
	    }

	    // For example, tones 678 and 678 give Hz678, while 678 and 1000 keep the default.
	    switch (wBTympanometryTests.Count)
	    {
		    case 0:
			    return probeToneToView;
		    case 1:
			    var selectedProbeTone = wBTympanometryTests[0].SelectedStandardTympProbeTone;
			    // The stored value is compared as a plain frequency in Hz; any other number leaves
			    // the default in place.
			    if (selectedProbeTone == 226)
				    probeToneToView = ProbeTone.Hz226;
			    if (selectedProbeTone == 678)
				    probeToneToView = ProbeTone.Hz678;
			    if (selectedProbeTone == 800)
				    probeToneToView = ProbeTone.Hz800;
			    if (selectedProbeTone == 1000)
				    probeToneToView = ProbeTone.Hz1000;
			    break;
			case 2:
			    var probeTone1 = wBTympanometryTests[0].SelectedStandardTympProbeTone;
			    var probeTone2 = wBTympanometryTests[1].SelectedStandardTympProbeTone;
			    if (probeTone1 != probeTone2) //PT 230104096- option to return a default probe tone if we can't choose a probe tone based on the existing wbt.
			        break;
			    if (probeTone1 == 226)
				    probeToneToView = ProbeTone.Hz226;
			    if (probeTone1 == 678)
				    probeToneToView = ProbeTone.Hz678;
			    if (probeTone1 == 800)
				    probeToneToView = ProbeTone.Hz800;
			    if (probeTone1 == 1000)
				    probeToneToView = ProbeTone.Hz1000;
				break;
			// Three or more wideband tests also keep the default.
			default:
				break;
		}

	    return probeToneToView;
    }

    /// <summary>
    /// The COM port manager is told it is shutting down before the three watchers are disposed, and
    /// is itself disposed last.
    /// </summary>
    public void Deactivate()
    {
	    ComPortManager.Instance.ShuttingDown();
		audiometerWatcher.Dispose();
		tympanometerWatcher.Dispose();
		oaeScreenerWatcher.Dispose();
	    ((IDisposable)ComPortManager.Instance).Dispose();
	}

    #region Static Methods

    /// <summary>
    /// Thin wrapper so the field initializers above can pass a lambda typed against MainOffice.
    /// </summary>
    private static String GetPropertyName(Expression<Func<MainOffice, Object>> propertyExpression)
    {
	  return TypeUtil.GetPropertyName(propertyExpression);
    }

    /// <summary>
    /// Logs a single source device for the whole battery, taken from its first test only.
    /// </summary>
    private static void LogTransferredTests(IEnumerable<Test> testBattery)
    {
	    var originatingDevice = AudiometerType.Unknown.Moniker;
	    // Copied into a list so the battery is enumerated once, then only its first element is
	    // examined.
	    var testsList = new List<Test>(testBattery);

	    var test = testsList.FirstOrDefault();
	    if (test != null)
	    {
		    // An audiometry test with no originating audiometer, a test of any other kind, or an
		    // empty battery all log the Unknown moniker.
		    if (test is Audiometry)
		    {
			    originatingDevice = (test as Audiometry).OriginatingAudiometer?.Moniker
			                        ?? AudiometerType.Unknown.Moniker;
		    }
		    else if (test is Tympanometry)
		    {
			    originatingDevice = (test as Tympanometry).OriginatingDevice.Moniker;
		    }
	    }
	    Logger.Info("New tests transferred from " + originatingDevice + " device");
    }

    #endregion Static Methods

    private partial class SingletonHelper
    {
	    // ReSharper disable once EmptyConstructor
	    public SingletonHelper()
	    {
	    
		}

    }

	/// <summary>
	/// Being static, this lock object is shared by every MainOffice instance.
	/// </summary>
	private static readonly object TheLocker2 = new object();
	/// <summary>
	/// Sets ignoreTymp; no lock is taken here.
	/// </summary>
	private void IgnoreTympanometer()
	{
		ignoreTymp = true;
	}

	private void StopIgnoringTympanometer()
	{
		ignoreTymp = false;
	}

	/// <summary>
	/// Matches by EntityId rather than by reference, so a different Session object for the same
	/// entity still counts as the current one.
	/// </summary>
	private bool IsCurrentSuiteSession(Session session)
	{
		return session.EntityId.Equals(sessionProperty.Value.EntityId);
	}
}
}

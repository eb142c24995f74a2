/*
 * Shows the tympanometry test tabs (screening, diagnostic, ETF intact, ETF perforated, ETF
 * patulous) and keeps the selected tab, the probe tone and MainOffice's current test in step with
 * each other. Five child view models get the admittance and probe tone. Five tab data objects each
 * hold the session test that matches the current probe tone. Session test changes, MainOffice
 * property changes and a tab's IsSelected flag all lead into UpdateTabs and SetSelectedTab. The
 * sessionTestChanged flag is raised while handling session or MainOffice changes, so those updates
 * are not pushed back through MainOffice.SetCurrentTest.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.EtfIntact;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.EtfPatulous;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.EtfPerforated;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.Tympanogram;
using ValbeLia.IxtadorSuite.Services;
using ValbeLia.IxtadorSuite.Source.Screens.MainScreen;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using System.Windows.Threading;
using Telerik.Windows.Diagrams.Core;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry
{
	using Tympanometry = ValbeLia.IxtadorTympanometry.Domain.ModelEntities.Tympanometry;

	public class TympanometryViewModel : ViewModel
	{
		/// <summary>
		/// These backing properties are created by the PropertyFactory in the constructor and
		/// report changes through OnPropertyChangedEvent.
		/// </summary>
		private readonly Property<ProbeTone> probeToneProperty;
		private readonly Property<AdmittanceStatus> admittanceProperty;
		private readonly Property<bool> ioActivityOccurringProperty;
		private readonly Property<int> selectedTabIndexProperty;

		/// <summary>
		/// Device I/O events from the tympanometer and calls to ShowIoEvent both go through this
		/// object to drive IoActivityOccurring.
		/// </summary>
		private readonly EventHystereses ioActivity;

		public static readonly string ProbeTonePropertyName = GetPropertyName(x => x.ProbeTone);
		/// <summary>
		/// This name is taken from TympanometryBaseViewModel's Admittance property, not from this
		/// class, and OnMyPropertyChanged compares incoming names against it.
		/// </summary>
		public static readonly string AdmittancePropertyName = TypeUtil.GetPropertyName<TympanometryBaseViewModel>(x => x.Admittance);
		public static readonly string IoActivityOccurringPropertyName = GetPropertyName(x => x.IoActivityOccurring);
		public static readonly string SelectedTabIndexPropertyName = GetPropertyName(x => x.SelectedTabIndex);
		public static readonly string TympToolTipViewModelPropertyName = TypeUtil.GetPropertyName<TympanometryViewModel>(x => x.TympToolTipViewModel);

		private ITympanometer<Tympanometry> tympanometer;
		private readonly Property<TabToolTipViewModel> tympToolTipViewModelProperty;
		/// <summary>
		/// The typed getters below cast these entries, so each key must hold the matching view
		/// model type; the constructor adds all five.
		/// </summary>
		private readonly IDictionary<TympanometryTestViews, TympanometryBaseViewModel> viewModels;
		/// <summary>
		/// The order and the TabIndex of each entry line up with the tab index constants below.
		/// ItemPropertyChanged on this collection is how a tab selection reaches this class.
		/// </summary>
		private readonly ObservableCollectionEx<TympanometryTabViewData> tabDatas;

		/// <summary>
		/// SelectedTabIndex compares against these constants, while GetTabData and the handlers use
		/// each tab's own TabIndex, so the two must agree (0 to 4).
		/// </summary>
		private const int ScreenerTabIndex = 0;
		private const int DiagnosticTympTabIndex = 1;
		private const int EtfIntactTabIndex = 2;
		private const int EtfPerforatedTabIndex = 3;
		private const int PatulousEtfTabIndex = 4;

		/// <summary>
		/// Set only when MainOffice reports a new Tympanometer, so it keeps its default value until
		/// then. It picks Screener or Diagnostic as the fallback tab.
		/// </summary>
		private TympanometerTypes tympanometerType;
		/// <summary>
		/// True while a session or MainOffice change is being applied; it stops tab selection from
		/// calling SetCurrentTest and stops probe-tone changes from running the tab refresh.
		/// </summary>
		private bool sessionTestChanged;

		public TympanometryViewModel()
		{
			viewModels = new Dictionary<TympanometryTestViews, TympanometryBaseViewModel>();

			IsEnabled = true;

			var mainOffice = MainOffice.Instance;
			Name = Resources.TympanometryPhrase;

			viewModels.Add(TympanometryTestViews.Screening, new ScreeningTympanogramViewModel());
			viewModels.Add(TympanometryTestViews.Diagnostic, new DiagnosticTympanogramViewModel(false));
			viewModels.Add(TympanometryTestViews.EtfIntact, new EtfIntactViewModel());
			viewModels.Add(TympanometryTestViews.EtfPerforated, new EtfPerforatedViewModel());
			viewModels.Add(TympanometryTestViews.PatulousEtf, new EtfPatulousViewModel());

			// The first callback sets the flag directly. The second queues the reset on the
			// application dispatcher at ApplicationIdle priority. 3000 is passed as the hysteresis
			// argument.
			ioActivity = new EventHystereses(
				() => ioActivityOccurringProperty.Value = true,
				() => Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
					new Action(() => { ioActivityOccurringProperty.Value = false; })),
				3000
			);

			tympanometer = mainOffice.Tympanometer;
			// With no tympanometer yet, the subscription is made later in
			// OnMainOfficePropertyChanged.
			if (tympanometer != null)
				tympanometer.IoActivityEvent += ioActivity.OnEvent;

			var pf = new PropertyFactory<TympanometryViewModel>(OnPropertyChangedEvent);
			pf.CreateProperty(IoActivityOccurringPropertyName, out ioActivityOccurringProperty, false);
			pf.CreateProperty(ProbeTonePropertyName, out probeToneProperty, ProbeTone.Hz226);
			pf.CreateProperty(AdmittancePropertyName, out admittanceProperty);
			pf.CreateProperty(SelectedTabIndexPropertyName, out selectedTabIndexProperty);
			pf.CreateProperty(TympToolTipViewModelPropertyName, out tympToolTipViewModelProperty);

			// The second argument is the tab index and must equal the matching constant; the last
			// argument is the test type the tab holds.
			ScreenerData = new TympanometryTabViewData(TympanometryTestTypes.Screening, 0, null, typeof(ScreeningTympanometry));
			DiagnosticData = new TympanometryTabViewData(TympanometryTestTypes.Diagnostic, 1, null, typeof(DiagnosticTympanometry));
			EtfIntactData = new TympanometryTabViewData(TympanometryTestTypes.EtfIntact, 2, null, typeof(EtfIntactTympanometry));
			EtfPerforatedData = new TympanometryTabViewData(TympanometryTestTypes.EtfPerforated, 3, null, typeof(EtfPerforatedTympanometry));
			EtfPatulousData = new TympanometryTabViewData(TympanometryTestTypes.EtfPatulous, 4, null, typeof(EtfPatulousTympanometry));

			tabDatas = new ObservableCollectionEx<TympanometryTabViewData>
			{
				ScreenerData,
				DiagnosticData,
				EtfIntactData,
				EtfPerforatedData,
				EtfPatulousData,
			};

			tabDatas.ItemPropertyChanged += TabDatasOnPropertyChanged;

			// Subscribes to the session holder so that changes to the session's tests refresh the
			// tabs and selection through OnSessionTestsChangedEvent.
			var container = new DataProvider();
			container.SessionHolder.PrincipalsPropertiesChanged += OnSessionTestsChangedEvent;

			// The tabs are filled from the session before a tab is chosen, because GetTabData's
			// fallback looks at which tabs already hold a test.
			UpdateTabs();
			SetSelectedTab(mainOffice.CurrentSelectedTest as Tympanometry);

			MyPropertyChanged += OnMyPropertyChanged;
			mainOffice.PropertyChanged += OnMainOfficePropertyChanged;

			AssignTestsService = new AssignTympanometryTestService
			{
				TestFamily = TestFamily.Tympanometry
			};
		}

		public ProbeTone ProbeTone
		{
			get { return probeToneProperty.Value; }
			set { probeToneProperty.Value = value; }
		}

		public AdmittanceStatus Admittance
		{
			get { return admittanceProperty.Value; }
			set { admittanceProperty.Value = value; }
		}

		public AssignTestsService AssignTestsService { get; }

		public bool IoActivityOccurring
		{
			get { return ioActivityOccurringProperty.Value; }
		}

		public ScreeningTympanogramViewModel ScreeningTympanogramViewModel
		{
			get { return (ScreeningTympanogramViewModel)viewModels[TympanometryTestViews.Screening]; }
		}

		public DiagnosticTympanogramViewModel DiagnosticTympanogramViewModel
		{
			get { return (DiagnosticTympanogramViewModel)viewModels[TympanometryTestViews.Diagnostic]; }
		}

		public EtfIntactViewModel EtfIntactViewModel
		{
			get { return (EtfIntactViewModel)viewModels[TympanometryTestViews.EtfIntact]; }
		}

		public EtfPerforatedViewModel EtfPerforatedViewModel
		{
			get { return (EtfPerforatedViewModel)viewModels[TympanometryTestViews.EtfPerforated]; }
		}

		public EtfPatulousViewModel EtfPatulousViewModel
		{
			get { return (EtfPatulousViewModel)viewModels[TympanometryTestViews.PatulousEtf]; }
		}

		public TympanometryTabViewData ScreenerData { get; }
		public TympanometryTabViewData DiagnosticData { get; }
		public TympanometryTabViewData EtfIntactData { get; }
		public TympanometryTabViewData EtfPerforatedData { get; set; }
		public TympanometryTabViewData EtfPatulousData { get; }

		/// <summary>
		/// Returns the first tab flagged IsSelected, or null if none is. Setting SelectedTabIndex
		/// to a value outside 0 to 4 clears every flag, so this returns null.
		/// </summary>
		public TympanometryTabViewData CurrentTest
		{
			get
			{
				return tabDatas.FirstOrDefault(x => x.IsSelected);
			}
		}

		public TabToolTipViewModel TympToolTipViewModel
		{
			get => tympToolTipViewModelProperty.Value;
		}

		/// <summary>
		/// Each Has…Data property returns false when there is no session. Otherwise it returns true
		/// if the session holds a test of the named type recorded at the named probe tone.
		/// </summary>
		public bool HasTymp226HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<DiagnosticTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz226)) != null
							:
								false;


			}
		}

		public bool HasTymp678HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<DiagnosticTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz678)) != null
							:
								false;

			}
		}

		public bool HasTymp1000HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<DiagnosticTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz1000)) != null
							:
								false;

			}
		}

		public bool HasEtfIntact226HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<EtfIntactTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz226)) != null
							:
								false;

			}
		}

		public bool HasEtfIntact678HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<EtfIntactTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz678)) != null
							:
								false;
			}
		}

		public bool HasEtfIntact1000HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<EtfIntactTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz1000)) != null
							:
								false;
			}
		}

		/// <summary>
		/// Screening exposes only the 226 Hz and 1000 Hz checks.
		/// </summary>
		public bool HasScreening226HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<ScreeningTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz226)) != null
							:
								false;
			}
		}

		public bool HasScreening1000HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<ScreeningTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz1000)) != null
							:
								false;

			}
		}


		/// <summary>
		/// These checks filter by probe tone, while UpdateTabs and GetTestOnProbetoneChange take
		/// any perforated test regardless of probe tone.
		/// </summary>
		public bool HasEtfPerforated226HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<EtfPerforatedTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz226)) != null
							:
								false;

			}
		}

		public bool HasEtfPerforated678HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<EtfPerforatedTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz678)) != null
							:
								false;

			}
		}

		public bool HasEtfPerforated1000HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<EtfPerforatedTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz1000)) != null
							:
								false;

			}
		}

		public bool HasEtfPatulous226HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<EtfPatulousTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz226)) != null
							:
								false;

			}
		}

		public bool HasEtfPatulous678HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<EtfPatulousTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz678)) != null
							:
								false;

			}
		}

		public bool HasEtfPatulous1000HzData
		{
			get
			{
				return
						MainOffice.Instance.Session != null
							?
								MainOffice.Instance.Session.Tests.Find<EtfPatulousTympanometry>(x => x.ProbeTone.Equals(ProbeTone.Hz1000)) != null
							:
								false;

			}
		}

		public int SelectedTabIndex
		{
			get { return selectedTabIndexProperty.Value; }
			set
			{
				// Each IsSelected assignment raises ItemPropertyChanged and can re-enter
				// TabDatasOnPropertyChanged, which sets this index again. For example, 2 leaves
				// only EtfIntactData selected.
				selectedTabIndexProperty.Value = value;
				ScreenerData.IsSelected = value == ScreenerTabIndex;
				DiagnosticData.IsSelected = value == DiagnosticTympTabIndex;
				EtfIntactData.IsSelected = value == EtfIntactTabIndex;
				EtfPerforatedData.IsSelected = value == EtfPerforatedTabIndex;
				EtfPatulousData.IsSelected = value == PatulousEtfTabIndex;
			}
		}


		/// <summary>
		/// Feeds the same hysteresis as the tympanometer's IoActivityEvent, so manual and device
		/// activity share one indicator.
		/// </summary>
		public void ShowIoEvent(int duration)
		{
			ioActivity.OnEvent(duration);
		}

		private void OnSessionTestsChangedEvent(object sender, PropertyChangedEventArgs e)
		{
			// The flag stays raised for the whole refresh, so the selection chosen from
			// MainOffice's current test is not sent back to MainOffice.
			sessionTestChanged = true;
			UpdateTabs();
			SetSelectedTab(MainOffice.Instance.CurrentSelectedTest as Tympanometry);
			sessionTestChanged = false;
		}


		private void OnMyPropertyChanged(string propertyName)
		{
			// Admittance is copied to all five child view models.
			if (AdmittancePropertyName == propertyName)
			{
				foreach (var viewModel in viewModels)
					viewModel.Value.Admittance = admittanceProperty.Value;
			}

			if (ProbeTonePropertyName == propertyName)
			{
				// The probe tone is pushed to the children first. When the change did not come
				// from a session or MainOffice update, the tabs are then refilled for the new tone
				// and a test is chosen for it.
				foreach (var viewModel in viewModels)
					viewModel.Value.ProbeTone = probeToneProperty.Value;

				if (!sessionTestChanged)
				{
					UpdateTabs();

					var test = GetTestOnProbetoneChange();
					SetSelectedTab(test);
				}
			}
		}

		/// <summary>
		/// If the user switches the probe-tone (the tabs used for the probe tones), this method is used to decide what to show based upon the 
		/// family of probe tones that are available for the respective device.
		/// </summary>
		/// <returns></returns>
		/// 
		Tympanometry GetTestOnProbetoneChange()
		{
			Tympanometry tympanometry = null;

			var session = MainOffice.Instance.Session;
			// With no session, every lookup is null through the null-conditional and the method
			// returns null. The perforated test is found without a probe-tone filter.
			var screener = session?.FindTest<ScreeningTympanometry>(x => x.ProbeTone.Equals(ProbeTone));
			var diagnostic = session?.FindTest<DiagnosticTympanometry>(x => x.ProbeTone.Equals(ProbeTone));
			var intact = session?.FindTest<EtfIntactTympanometry>(x => x.ProbeTone.Equals(ProbeTone));
			var perf = session?.FindTest<EtfPerforatedTympanometry>();
			var patulous = session?.FindTest<EtfPatulousTympanometry>(x => x.ProbeTone.Equals(ProbeTone));

			switch (SelectedTabIndex)
			{
				case ScreenerTabIndex:
					tympanometry = screener;
					break;
				case DiagnosticTympTabIndex:
					tympanometry = diagnostic;
					break;

				case EtfIntactTabIndex:
					tympanometry = intact;
					break;

				case EtfPerforatedTabIndex:
					tympanometry = perf;
					break;

				case PatulousEtfTabIndex:
					tympanometry = patulous;
					break;
			}

			// The selected tab's test wins; otherwise the first existing test is used, in tab
			// order. For example, on the diagnostic tab with no 1000 Hz diagnostic test but a 1000
			// Hz screening test, the screening test is returned and SetSelectedTab then moves to
			// the screener tab.
			return tympanometry ?? screener ?? diagnostic ?? intact ?? (IxtadorTympanometry.Domain.ModelEntities.Tympanometry)perf ?? patulous;
		}


		private void OnMainOfficePropertyChanged(object source, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			var propertyName = propertyChangedEventArgs.PropertyName;

			if (MainOffice.TympanometerPropertyName == propertyName)
			{
				// The new tympanometer replaces the stored one, and its type and I/O event are
				// picked up.
				this.tympanometer = MainOffice.Instance.Tympanometer;

				if (tympanometer != null)
				{
					tympanometerType = tympanometer.TympanometerType;
					tympanometer.IoActivityEvent += ioActivity.OnEvent;
				}
			}

			else if (propertyName == MainOffice.CurrentSelectedTestPropertyName
				&& Equals(MainOffice.Instance.CurrentTestFamily, TestFamily.Tympanometry))
			{
				// This is only handled while the tympanometry family is current. The flag keeps
				// the selection from being written back to MainOffice.
				sessionTestChanged = true;
				SetSelectedTab(MainOffice.Instance.CurrentSelectedTest as Tympanometry);
				sessionTestChanged = false;
			}
		}


		private void TabDatasOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == TabViewData.IsSelectedPropertyName)
			{
				if (sender is TabViewData data)
				{
					// Only a tab becoming selected counts, and only while tympanometry is the
					// current family. The tab's test, which may be null, becomes MainOffice's
					// current test unless a session or MainOffice update is in progress.
					if (data.IsSelected && Equals(MainOffice.Instance.CurrentTestFamily, TestFamily.Tympanometry))
					{
						SelectedTabIndex = data.TabIndex;

						if (!sessionTestChanged)
							MainOffice.Instance.SetCurrentTest(data.Test, TestFamily.Tympanometry);
					}
				}
			}
		}

		private void UpdateTabs()
		{
			var mainOffice = MainOffice.Instance;

			Session session;
			// With no session or an empty test list, every tab is cleared and the default tab is
			// selected: Screener when the tympanometer type is Norrinix, otherwise Diagnostic.
			// That selection can pass through TabDatasOnPropertyChanged and hand a null test to
			// MainOffice.
			if (mainOffice.Session == null || !mainOffice.Session.Tests.Any())
			{
				// Sets the 'Test' value in all the ModelViews to null
				tabDatas.ForEach(td => td.Set(null));

				var data = Equals(tympanometerType, TympanometerTypes.Norrinix)
							   ? ScreenerData
							   : DiagnosticData;

				SelectedTabIndex = data.TabIndex;
			}

			else
			{
				session = mainOffice.Session;

				// Each tab gets the session's test for the current probe tone, or null. This
				// branch does not change which tab is selected.
				ScreenerData.Set(session.FindTest<ScreeningTympanometry>(x => Equals(x.ProbeTone, probeToneProperty.Value)));
				DiagnosticData.Set(session.FindTest<DiagnosticTympanometry>(x => Equals(x.ProbeTone, probeToneProperty.Value)));
				EtfIntactData.Set(session.FindTest<EtfIntactTympanometry>(x => Equals(x.ProbeTone, probeToneProperty.Value)));
				EtfPerforatedData.Set(session.FindTest<EtfPerforatedTympanometry>());
				EtfPatulousData.Set(session.FindTest<EtfPatulousTympanometry>(x => Equals(x.ProbeTone, probeToneProperty.Value)));
			}
		}


		/// <summary>
		/// Maps the test to a tab by its runtime type. For a null or unmatched test it falls back,
		/// in order, to: the selected tab that holds a test, the first enabled tab, and then the
		/// device default tab.
		/// </summary>
		private TympanometryTabViewData GetTabData(ITympanometry test)
		{
			TympanometryTabViewData tabData = null;

			if (test is ScreeningTympanometry)
				tabData = ScreenerData;

			else if (test is DiagnosticTympanometry)
				tabData = DiagnosticData;

			else if (test is EtfIntactTympanometry)
				tabData = EtfIntactData;

			else if (test is EtfPerforatedTympanometry)
				tabData = EtfPerforatedData;

			else if (test is EtfPatulousTympanometry)
				tabData = EtfPatulousData;

			return
				tabData ??
				tabDatas.FirstOrDefault(t => t.IsSelected && t.Test != null) ??
				tabDatas.FirstOrDefault(t => t.IsEnabled) ??
				(Equals(tympanometerType, TympanometerTypes.Norrinix) ? ScreenerData : DiagnosticData);
		}

		/// <summary>
		/// Fixes the expression's source type to this class, so the static name fields can use
		/// short lambdas.
		/// </summary>
		private static string GetPropertyName(Expression<Func<TympanometryViewModel, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		/// <summary>
		/// Inside the tympanometry family, the test is stored in its tab and the probe tone is
		/// aligned to it. Changing ProbeTone raises OnMyPropertyChanged, which can itself refill
		/// the tabs and call this method again unless sessionTestChanged is set.
		/// </summary>
		private void SetSelectedTab(Tympanometry test)
		{
			var tabData = GetTabData(test);

			// Only do this if need to, i.e. if we're really in Tympanometry
			if (Equals(MainOffice.Instance.CurrentTestFamily, TestFamily.Tympanometry))
			{
				tabData.Set(test);

				// This code ensures that the changes in the probe tone control the probe tone shown in the Tab.
				// And vice versa.

				if (test != null && !Equals(ProbeTone, test.ProbeTone))
				{
					ProbeTone = test.ProbeTone;
				}
			}

			// The tab index is set even outside the tympanometry family, so the view's tab follows
			// the test either way.
			SelectedTabIndex = tabData.TabIndex;

			// Depending on the probe-tone, we may need to update tabContent per this new probe-tone.
			UpdateTabs();

			if (Equals(MainOffice.Instance.CurrentTestFamily, TestFamily.Tympanometry) 
				&& !sessionTestChanged)
			{
				MainOffice.Instance.SetCurrentTest(tabData.Test, TestFamily.Tympanometry);
			}
		}

	}
}

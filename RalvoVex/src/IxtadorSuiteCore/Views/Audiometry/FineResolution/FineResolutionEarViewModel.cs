/*
 * Builds the fine-resolution audiometry view for one ear and gives the same filtered point list to
 * two table view models, built with indices 0 and 1. UpdateData rebuilds a master list of this
 * ear's pure-tone points from the session, collects the frequency ranges found, selects the first
 * range, then refreshes test types, transducers and the point lists. The selections cascade: a
 * range change refreshes the points and test types, a test-type change refreshes the points and
 * transducers, and a transducer change refreshes only the points. The inUpdate flag is shared by
 * UpdateTestTypes and UpdateTransducers, so the setters they call cannot start the other rebuild
 * part-way through. Previous and Next move both tables' column index together and then refill
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.GaldaLin.Domain;
using EvnoVik;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using SuiteDataConverter;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution
{
    /// <summary>
    /// DataContext for the Fine Resolution Table.
    /// </summary>
    public class FineResolutionEarViewModel : ViewModel
    {
        /// <summary>
        /// Store the owner class type for use in user control binding, etc.
        /// </summary>
        static readonly Type ClassType = typeof(FineResolutionEarViewModel);

        /// <summary>
        /// Shared by UpdateTestTypes and UpdateTransducers. While it is true, both return at once,
        /// so a selection set inside one rebuild cannot start another rebuild of the lists.
        /// </summary>
        private bool inUpdate;

        private Ear ear;
        private TransducerTypes selectedTransducer;
        private FrequencyCategory selectedFrequencyRange;

        private readonly PrincipalHolder<Session> sessionHolder;

        /// <summary>
        /// Command to go to the previous page (closer to the first column).
        /// </summary>
        public static readonly RoutedUICommand PreviousCommand = GuiUtil.CreateRoutedUICommand(ClassType, "PreviousPage");

        /// <summary>
        /// Command to go to the next page (closer to the last column).
        /// </summary>
        public static readonly RoutedUICommand NextCommand = GuiUtil.CreateRoutedUICommand(ClassType, "NextPage");

        private MeasurementType selectedTestType = MeasurementType.HearingLevel;
        /// <summary>
        /// Holds every pure-tone point for this ear from all tests, rebuilt by UpdateData. Each
        /// test's points are sorted by frequency, but tests are appended in session order, so the
        /// whole list is not sorted overall.
        /// </summary>
        private readonly List<FineResolutionDataPoint> masterPointList = new List<FineResolutionDataPoint>();

        /// <summary>
        /// Constructor for the ViewModel class, this handles registering
        /// event handlers and creating the attached FineResolutionTable ViewModels.
        /// </summary>
        /// <param name="sessionHolder">The principal.</param>
        /// <param name="ear">Left or Right ear.</param>
        public FineResolutionEarViewModel(PrincipalHolder<Session> sessionHolder, Ear ear)
        {
            // Previous has a can-execute check that keeps Table1's column index from going below
            // zero. Next is registered without one.
            RegisterClassCommandBinding(ClassType, PreviousCommand, PreviousExecute, PreviousCanExecute);
            RegisterClassCommandBinding(ClassType, NextCommand, NextExecute);

            Ear = ear;
            // Both tables must exist before UpdateData runs, because UpdateData clears their data
            // and sets their lists.
            Table1ViewModel = new FineResolutionTableViewModel(ear, 0);
            Table2ViewModel = new FineResolutionTableViewModel(ear, 1);

            this.sessionHolder = sessionHolder;
            // sessionHolder must be assigned before UpdateData, which reads the session through
            // it. The subscription rebuilds everything whenever the session's Tests change.
            this.sessionHolder.Add(x => x.Tests, SessionTestsChanged);
            UpdateData();
        }

        /// <summary>
        /// Public view model for the first FineResolutionTable.
        /// </summary>
        public FineResolutionTableViewModel Table1ViewModel { get; private set; }

        /// <summary>
        /// Public view model for the second FineResolutionTable.
        /// </summary>
        public FineResolutionTableViewModel Table2ViewModel { get; private set; }

        /// <summary>
        /// Gets or sets the ear in the collection that will be used to populate the master FineResolutionTable list.
        /// </summary>
        public Ear Ear
        {
            get { return ear; }
            set { SetProperty(ref ear, value, () => Ear); }
        }

        /// <summary>
        /// Gets the collection of transducers statically tied to the FineResolutionTables.
        /// </summary>
        public ObservableCollection<TransducerTypes> Transducers { get; private set; } = new ObservableCollection<TransducerTypes>();

        /// <summary>
        /// Gets or sets the selected Transducer.
        /// </summary>
        public TransducerTypes SelectedTransducer
        {
            get
            {
                return selectedTransducer;
            }

            set
            {
                // The point lists refresh only when SetProperty reports a change, so setting the
                // same transducer again does nothing.
                if (SetProperty(ref selectedTransducer, value, () => SelectedTransducer))
                {
                    OnTransducerPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the collection of test types statically tied to the FineResolutionTables.
        /// </summary>
        public ObservableCollection<MeasurementType> TestTypes { get; private set; } = new ObservableCollection<MeasurementType>();

        /// <summary>
        /// Gets or sets the selected TestType.
        /// </summary>
        public MeasurementType SelectedTestType
        {
            get
            {
                return selectedTestType;
            }

            set
            {
                if (SetProperty(ref selectedTestType, value, () => SelectedTestType))
                {
                    OnSelectedTestTypePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the collection of frequency ranges statically tied to the FineResolutionTables.
        /// </summary>
        public ObservableCollection<FrequencyCategory> FrequencyRanges { get; } = new ObservableCollection<FrequencyCategory>();

        /// <summary>
        /// Gets or sets the selected FrequencyRange.
        /// </summary>
        public FrequencyCategory SelectedFrequencyRange
        {
            get
            {
                return selectedFrequencyRange;
            }

            set
            {
                if (SetProperty(ref selectedFrequencyRange, value, () => SelectedFrequencyRange))
                {
                    OnSelectedFrequencyRangeChanged();
                }
            }
        }

        /// <summary>
        /// Updates the FineResolution view.
        /// </summary>
        public void Refresh()
        {
            UpdateData();
        }

        /// <summary>
        /// Handles the update once a new transducer has been chosen.
        /// </summary>
        private void OnTransducerPropertyChanged()
        {
            UpdatePointLists();
        }

        /// <summary>
        /// Once a test type has been selected, the datapoints should be
        /// recalculated as well as the listing of valid transducers.
        /// </summary>
        private void OnSelectedTestTypePropertyChanged()
        {
            UpdatePointLists();
            UpdateTransducers();
        }

        /// <summary>
        /// Handles the update once a new range has been chosen.
        /// </summary>
        private void OnSelectedFrequencyRangeChanged()
        {
            UpdatePointLists();
            UpdateTestTypes();
        }

        private void UpdatePointLists()
        {
            // Nothing is filled until a test type and a range are both selected.
            if (selectedTestType == null || selectedFrequencyRange == null)
            {
                return;
            }

            ConductionType conductionType = null;
            // Maps the chosen transducer to a conduction type. If it matches none of the three,
            // conductionType stays null and both lists are filtered against that null value.
            if (Equals(selectedTransducer, TransducerTypes.AC))
            {
                conductionType = ConductionType.Air;
            }
            else if (Equals(selectedTransducer, TransducerTypes.BC))
            {
                // The Bone query also returns Forehead points. So Bone is chosen whenever the
                // current range and test type have either bone or forehead points, and Forehead is
                // used only when neither exists.
                conductionType = FindFineResolutionDataPoints(ConductionType.Bone, selectedFrequencyRange).Any()
                    ? ConductionType.Bone
                    : ConductionType.Forehead;
            }
            else if (Equals(selectedTransducer, TransducerTypes.Speakers))
            {
                conductionType = ConductionType.SoundField;
            }

            // Each call builds a new list, so the two tables never share one list instance.
            Table1ViewModel.FineResolutionList = FindFineResolutionDataPoints(conductionType, selectedFrequencyRange);
            Table2ViewModel.FineResolutionList = FindFineResolutionDataPoints(conductionType, selectedFrequencyRange);
        }

        private List<FineResolutionDataPoint> FindFineResolutionDataPoints(ConductionType conductionType, FrequencyCategory frequencyCategory)
        {
            // Any medium other than Bone needs an exact medium match plus the selected test type.
            if (!Equals(conductionType, ConductionType.Bone))
            {
                return FindPointsInRange(frequencyCategory).Where(x => Equals(x.TransmissionMedium, conductionType)
                                                                       && Equals(x.TestType, selectedTestType)).ToList();
            }

            List<FineResolutionDataPoint> returnList = new List<FineResolutionDataPoint>();
            List<FineResolutionDataPoint> filteredList = FindPointsInRange(frequencyCategory)
                .Where(x => Equals(x.TestType, selectedTestType)).ToList();

            // For Bone, points from both Bone and Forehead are kept, in master-list order.
            foreach (FineResolutionDataPoint point in filteredList)
            {
                if (Equals(point.TransmissionMedium, conductionType))
                {
                    returnList.Add(point);
                }

                if (Equals(point.TransmissionMedium, ConductionType.Forehead))
                {
                    returnList.Add(point);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Ignores the medium and keeps only the range and the selected test type.
        /// UpdateTransducers uses it to find every transducer present.
        /// </summary>
        private List<FineResolutionDataPoint> FindFineResolutionDataPoints(FrequencyCategory frequencyCategory)
        {
            return FindPointsInRange(frequencyCategory).Where(x => Equals(x.TestType, selectedTestType)).ToList();
        }

        private List<FineResolutionDataPoint> FindPointsInRange(FrequencyCategory frequencyCategory)
        {
            // High returns the whole master list, low-frequency points included, and the list
            // returned is the live master list itself. Callers only read it.
            if (Equals(frequencyCategory, FrequencyCategory.High))
            {
                return masterPointList;
            }

            // Low keeps points at or below the first high frequency, using IsFrequencyInCategory.
            return masterPointList.FindAll(x => IsFrequencyInCategory(x.Frequency, frequencyCategory)).ToList();
        }

        private void SessionTestsChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            UpdateData();
        }

        private void UpdateData()
        {
            // Only the master list and the ranges are cleared here. On the early returns below,
            // TestTypes, Transducers and the current selections keep their old contents.
            masterPointList.Clear();
            FrequencyRanges.Clear();

            // A table's data is cleared only if it has been given a list.
            if (Table1ViewModel.FineResolutionList != null)
            {
                Table1ViewModel.ClearData();
            }

            if (Table2ViewModel.FineResolutionList != null)
            {
                Table2ViewModel.ClearData();
            }

            AudSession spiritSession = sessionHolder.Principal?.SpiritIIAudData?.DeviceAudSession;
            if (spiritSession?.AudData?.PureToneData == null)
            {
                return;
            }

            //Do we have any audiometry data?
            SoundAudiometry soundAudiometry = sessionHolder.Principal?.FindTest<SoundAudiometry>();
            if (soundAudiometry == null)
            {
                return;
            }

            List<PureToneDataPureToneTest> audTest = spiritSession.AudData.PureToneData.PureToneTest;
            if (!audTest.Any())
            {
                return;
            }

            // Only Table1 receives the masking-threshold flag. It is true only when the session's
            // symbol set is MaskTriangle.
            var isTjh = spiritSession.AudSettings?.SymbolSet == AudSessionAudSettingsSymbolSet.MaskTriangle;
            Table1ViewModel.ShowMaskingThreshold = isTjh;

            //Process data per test.
            foreach (PureToneDataPureToneTest audiometryTest in audTest)
            {
                // Ranges are gathered across all tests, but points are added only for this ear, in
                // AddPoints.
                AddFrequencyRanges(audiometryTest);
                AddPoints(audiometryTest, spiritSession);
            }

            if (FrequencyRanges.Count > 0)
            {
                // The first range found is selected. Within one test Low is added before High, so
                // High is selected first only when the first test with data has high-frequency
                // points only. The setter's cascade runs only if the range changed.
                SelectedFrequencyRange = FrequencyRanges[0];
            }

            // These explicit calls refresh the view even when the range selection was unchanged
            // and its setter did nothing.
            UpdateTestTypes();
            UpdatePointLists();
        }

        private void AddFrequencyRanges(PureToneDataPureToneTest audiometryTest)
        {
            //has low frequency data
            if (FrequencyRanges.FirstOrDefault(x => Equals(x, FrequencyCategory.Low)) == null && HasLowFrequencyData(audiometryTest))
            {
                FrequencyRanges.Add(FrequencyCategory.Low);
            }

            //has high frequency data
            if (FrequencyRanges.FirstOrDefault(x => Equals(x, FrequencyCategory.High)) == null && HasHighFrequencyData(audiometryTest))
            {
                FrequencyRanges.Add(FrequencyCategory.High);
            }
        }

        private static bool HasHighFrequencyData(PureToneDataPureToneTest audiometryTest)
        {
            return audiometryTest.AudTonePoint.Any(x => IsFrequencyInCategory(x.StimulusFrequency, FrequencyCategory.High));
        }

        private static bool HasLowFrequencyData(PureToneDataPureToneTest audiometryTest)
        {
            return audiometryTest.AudTonePoint.Any(x => IsFrequencyInCategory(x.StimulusFrequency, FrequencyCategory.Low));
        }

        /// <summary>
        /// The first entry of SortedHighFrequencies is the boundary. A frequency exactly equal to
        /// it counts as both Low and High, because both comparisons include equality.
        /// </summary>
        private static bool IsFrequencyInCategory(double stimulusFrequency, FrequencyCategory frequencyCategory)
        {
            if (Equals(frequencyCategory, FrequencyCategory.High))
            {
                return stimulusFrequency >= FrequencyUtil.SortedHighFrequencies.First();
            }

            return stimulusFrequency <= FrequencyUtil.SortedHighFrequencies.First();
        }

        private void AddPoints(PureToneDataPureToneTest audiometryTest, AudSession parentSession)
        {
            // Keeps only the points whose condition ear side matches this view model's ear,
            // ordered by stimulus frequency within this test. Each point's transducer name is
            // resolved against the parent session.
            foreach (AudTonePointRecord singlePoint in audiometryTest.AudTonePoint
                .Where(x => x.Wrapper?.Condition?.EarSide == Ear.ToShelbyEarSide())
                .OrderBy(x => x.StimulusFrequency))
            {
                masterPointList.Add(new FineResolutionDataPoint(singlePoint, singlePoint.GetTransducerName(parentSession)));
            }
        }

        private void UpdateTestTypes()
        {
            if (inUpdate)
            {
                return;
            }

            inUpdate = true;
            // The previous test type is saved so it can be kept if it is still offered after the
            // rebuild.
            MeasurementType savedTestType = selectedTestType;

            TestTypes.Clear();
            if (SelectedFrequencyRange == null)
            {
                // The flag must be reset on this early return, or every later rebuild would be
                // blocked.
                inUpdate = false;
                return;
            }

            // Lists each distinct test type found among the points in the selected range.
            foreach (FineResolutionDataPoint point in FindPointsInRange(selectedFrequencyRange))
            {
                if (!TestTypes.Contains(point.TestType))
                {
                    TestTypes.Add(point.TestType);
                }
            }

            if (TestTypes.Count > 0)
            {
                SortTestTypes();
                // Setting SelectedTestType can refresh the point lists. The UpdateTransducers call
                // in its cascade returns at once because inUpdate is still true.
                SelectedTestType = TestTypes.Contains(savedTestType) ? savedTestType : TestTypes[0];
            }

            inUpdate = false;
            // Transducers are rebuilt only after the flag is cleared, so they match the test type
            // just chosen.
            UpdateTransducers();
        }

        private void SortTestTypes()
        {
            // A new sorted collection replaces the old one instead of reordering it, so the change
            // must be announced for bindings to pick up the new instance.
            TestTypes = new ObservableCollection<MeasurementType>(
                TestTypes.OrderBy(x => x.LinguaFranca));

            RaisePropertyChangedEvent(nameof(TestTypes));
        }

        private void UpdateTransducers()
        {
            if (inUpdate)
            {
                return;
            }

            inUpdate = true;
            // The current transducer is saved so the selection survives the rebuild when that
            // transducer is still offered.
            TransducerTypes savedTransducer = SelectedTransducer;

            Transducers.Clear();
            if (SelectedFrequencyRange == null)
            {
                // With no range selected, the transducer selection is cleared along with the list.
                SelectedTransducer = null;
                inUpdate = false;
                return;
            }

            // Uses every point in the range for the selected test type, whatever its medium, to
            // list the transducers that exist.
            foreach (FineResolutionDataPoint point in FindFineResolutionDataPoints(selectedFrequencyRange))
            {
                AddTransducers(point);
            }

            if (Transducers.Count > 0)
            {
                SortTransducers();
                // Setting SelectedTransducer can trigger UpdatePointLists, which reads the test
                // type and range that are already current.
                SelectedTransducer = Transducers.Contains(savedTransducer) ? savedTransducer : Transducers[0];
            }

            inUpdate = false;
        }

        private void AddTransducers(FineResolutionDataPoint point)
        {
            // Bone and Forehead both map to BC, matching how UpdatePointLists maps BC back. Points
            // with any other medium add no transducer.
            TransducerTypes transducer = null;
            if (Equals(point.TransmissionMedium, ConductionType.Air))
            {
                transducer = TransducerTypes.AC;
            }
            else if (Equals(point.TransmissionMedium, ConductionType.Bone) || Equals(point.TransmissionMedium, ConductionType.Forehead))
            {
                transducer = TransducerTypes.BC;
            }
            else if (Equals(point.TransmissionMedium, ConductionType.SoundField))
            {
                transducer = TransducerTypes.Speakers;
            }

            if (transducer != null && !Transducers.Contains(transducer))
            {
                Transducers.Add(transducer);
            }
        }

        private void SortTransducers()
        {
            Transducers = new ObservableCollection<TransducerTypes>(Transducers
                    .OrderBy(o => o.LinguaFranca).ToList());

            RaisePropertyChangedEvent(nameof(Transducers));
        }

        private void PreviousExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Both tables step together and then get fresh lists. Their column index is always
            // changed before the lists are refilled.
            --Table1ViewModel.ColumnDataIndex;
            --Table2ViewModel.ColumnDataIndex;
            UpdatePointLists();
        }

        private void PreviousCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only Table1's index is checked, on the basis that both tables move in step.
            e.CanExecute = Table1ViewModel.ColumnDataIndex > 0;
        }

        private void NextExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // No upper bound is checked here, so any limit on the index is left to the table view
            // model.
            ++Table1ViewModel.ColumnDataIndex;
            ++Table2ViewModel.ColumnDataIndex;
            UpdatePointLists();
        }

        /// <summary>
        /// Cleans up any necessary references.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // Unsubscribes with the same property expression and handler used in the constructor,
            // so session changes stop reaching this object.
            sessionHolder.Remove(x => x.Tests, SessionTestsChanged);
            Table1ViewModel.Dispose();
            Table2ViewModel.Dispose();
            masterPointList.Clear();
            FrequencyRanges.Clear();
            Transducers.Clear();
            TestTypes.Clear();
        }
    }
}

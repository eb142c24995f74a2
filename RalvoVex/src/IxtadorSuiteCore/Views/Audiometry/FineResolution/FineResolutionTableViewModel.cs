/*
 * Holds the state of one column of a per-ear fine-resolution table: the data points, the column
 * index and whether masking thresholds are shown. A view model is built either on its own from an
 * ear, or as a copy of another view model. A copy shares the source's list by reference and
 * listens to the source so that it follows later ShowMaskingThreshold changes. Dispose stops that
 * listening, and it empties the list only when the list is not the source's.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution
{
    public class FineResolutionTableViewModel : ViewModel
    {
        private bool isReport;
        private int columnDataIndex;
        private bool showMaskingThreshold;
        private List<FineResolutionDataPoint> fineResolutionList;
        public const int TableWidth = 102;
        private readonly FineResolutionTableViewModel viewModel;

        /// <summary>
        /// The copy takes the same list reference, the ear and the masking flag, but not IsReport,
        /// which starts false.
        /// </summary>
        public FineResolutionTableViewModel(FineResolutionTableViewModel viewModel, int columnIndex)
        {
            this.viewModel = viewModel;
            FineResolutionList = viewModel.FineResolutionList;
            Ear = viewModel.Ear;
            ColumnDataIndex = columnIndex;
            ShowMaskingThreshold = viewModel.ShowMaskingThreshold;
            // This subscription keeps this instance reachable from the source until Dispose
            // removes it.
            this.viewModel.PropertyChanged += OnOriginalViewModelPropertyChanged;


        }

        /// <summary>
        /// FineResolutionList stays null here until it is set, so ClearData must not be called
        /// before then.
        /// </summary>
        public FineResolutionTableViewModel(Ear ear, int columnIndex)
        {
            Ear = ear;
            ColumnDataIndex = columnIndex;
        }

        public bool IsReport
        {
            get { return isReport; }
            set { SetProperty(ref isReport, value); }
        }

        public bool ShowMaskingThreshold
        {
            get { return showMaskingThreshold; }
            set { SetProperty(ref showMaskingThreshold, value); }
        }

        public List<FineResolutionDataPoint> FineResolutionList
        {
            get { return fineResolutionList; }
            set { SetProperty(ref fineResolutionList, value); }
        }

        public int ColumnDataIndex
        {
            get { return columnDataIndex; }
            set { SetProperty(ref columnDataIndex, value); }
        }

        public Ear Ear { get; }

        public void ClearData()
        {
            // The list is emptied in place, which also empties it for any copy that shares it. The
            // change is raised by hand because replacing nothing gives SetProperty no change to
            // report.
            FineResolutionList.Clear();
            RaisePropertyChangedEvent("FineResolutionList");
        }

        public override void Dispose()
        {
            base.Dispose();
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= OnOriginalViewModelPropertyChanged;
            }

            // A list shared with the source belongs to the source. Clearing it here would wipe the
            // source's data as well.
            if (viewModel == null || !ReferenceEquals(FineResolutionList, viewModel.FineResolutionList))
            {
                FineResolutionList?.Clear();
            }
        }

        private void OnOriginalViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {

                case "ShowMaskingThreshold":
                    // Only this property is mirrored. If the source later replaces its list, the
                    // copy keeps the old reference.
                    if (sender is FineResolutionTableViewModel viewModel)
                    {
                        ShowMaskingThreshold = viewModel.ShowMaskingThreshold;
                    }

                    break;
               
            }
        }
    }
}

/*
 * Lays out a grid of patulous test graphs for the ear and probe tone chosen in a
 * PatulousEtfConfiguration. The session's matching tests are turned into EtfPatulousDataViewModel
 * items, or into a rows-by-columns set of no-data placeholders when no test matches. The
 * constructor runs in a fixed order: it sets the view size and ratio, creates the graphs, resizes
 * them, and then applies the layout. After that, changes to the configuration's GraphLayout
 * re-apply the layout, which resizes every graph and puts the first GraphCount items into
 * SizedItems. Dispose unhooks the configuration event and disposes all graph view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry;
using ValbeLia.IxtadorSuiteCore.Views;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.EtfPatulous
{
    public class EtfPatulousVariableGraphListViewModel : VariableGraphListBaseViewModel<EtfPatulousDataViewModel>
    {
        private readonly PatulousEtfConfiguration configuration;

        private const int DefaultInternalPadding = 25;
        private const int GraphAdjustment = 5;
        
        public EtfPatulousVariableGraphListViewModel(PatulousEtfConfiguration configuration, IDataProvider dataProvider, Size size, bool designMode) : base(dataProvider)
        {
            this.configuration = configuration;
            // The handler stays attached for the object's lifetime and is removed in Dispose. If
            // it were left attached, the configuration would keep this view model alive.
            this.configuration.PropertyChanged += ConfigurationPropertyChanged;
            this.dataProvider = dataProvider;
            IsDesignMode = designMode;
            CtorHelper(size);
        }

        private void CtorHelper(Size size)
        {
            ViewModels = new List<EtfPatulousDataViewModel>();
            SizedItems = new ObservableCollection<EtfPatulousDataViewModel>();
            // LastRowCount starts equal to RowCount so the base class begins with no pending row
            // change.
            RowCount = LastRowCount = configuration.GraphLayout.Rows;
            InternalPadding = DefaultInternalPadding;
            
            // The size must be set before the graphs are created and sized, because GetGraphSize
            // divides ViewHeight and ViewWidth. OnGraphLayoutChanged runs last so that SizedItems
            // is filled from the finished ViewModels list.
            InitializeGraphSize(size);
            CreateGraphs();
            ResizeItems(ViewWidth, ViewHeight, true);
            OnGraphLayoutChanged();
        }

        public override List<EtfPatulousDataViewModel> ViewModels { get; protected set; }
        public override ObservableCollection<EtfPatulousDataViewModel> SizedItems { get; protected set; }

        private void ConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PatulousEtfConfiguration.GraphLayoutPropertyName)
                OnGraphLayoutChanged();
        }

        private void OnGraphLayoutChanged()
        {
            // ColumnCount is first set here, so GetGraphSize in the next step uses the configured
            // column count.
            ColumnCount = configuration.GraphLayout.Columns;
            RowCount = configuration.GraphLayout.Rows;
            int graphCount = configuration.GraphLayout.GraphCount;

            UpdateSizedItems(GetGraphSize(), graphCount, true);
        }

        protected override Size GetGraphSize()
        {
            // Padding is removed once from the whole view, and then the rest is split among the
            // cells. For example, a 600-high view with padding 25, a header padding of 35 and 2
            // rows gives (600 - 60) / 2 - 5 = 265.
            var availableHeight = ViewHeight - (InternalPadding + GetHeaderPadding());
            var availableWidth = ViewWidth - InternalPadding;

            var height = availableHeight / RowCount - GraphAdjustment;
            var width = availableWidth / ColumnCount;


            // A view too small for the padding would give a negative size. The fallback uses the
            // view's height-to-width ratio: 1 times the ratio for the height and 2 times the ratio
            // for the width.
            if (height < 0)
            {
                height =  1 * GraphHeightWidthRatio;
            }

            if (width < 0)
            {
                width = 2 * GraphHeightWidthRatio;
            }
            
            return new Size(width, height) ;

        }

        protected override void InitializeGraphSize(Size size)
        {
            ViewHeight = size.Height;
            ViewWidth = size.Width;
            // The ratio is set once here from the starting size and is used later only by the
            // negative-size fallback in GetGraphSize.
            GraphHeightWidthRatio = ViewHeight / ViewWidth;
        }

        protected override void CreateGraphs()
        {
            // Clearing first means a later rebuild never keeps graphs from an earlier session.
            ViewModels.Clear();

            // With no session, ViewModels stays empty and no placeholders are added, so nothing is
            // shown.
            Session session = dataProvider.Session;
            if (session == null)
            {
                return;
            }

            // A test matches only when both its ear and its probe tone equal the configured ones.
            var matchingPatulousEtfTests = session.FindTests<EtfPatulousTympanometry>(t => 
                Equals(t.Ear, configuration.Ear) && Equals(t.ProbeTone, configuration.ProbeTone));
            if (!matchingPatulousEtfTests.Any())
            {
                AddNoMatchingRecordsViewModels();
                return;
            }

            foreach (EtfPatulousTympanometry etfTest in matchingPatulousEtfTests)
            {
                var viewModel = new EtfPatulousDataViewModel();
                
                viewModel.UpdateData(etfTest);    
                
                ViewModels.Add(viewModel);
            }
        }
        
        private void AddNoMatchingRecordsViewModels()
        {
            // One placeholder is created per layout cell, so a layout of 2 rows and 3 columns
            // gives 6 no-data graphs.
            for (int i = 0; i < configuration.GraphLayout.Rows; ++i)
            {
                for (int j = 0; j < configuration.GraphLayout.Columns; ++j)
                {
                    var graphViewModel = new EtfPatulousDataViewModel
                    {
                        Ear = configuration.Ear,
                        ProbeTone = configuration.ProbeTone.ToString(),
                    };
                    graphViewModel.UpdateNoMatchingData();
                    
                    ViewModels.Add(graphViewModel);
                }
            }
        }

        private void UpdateSizedItems(Size size, int graphCount, bool forceResize = false)
        {
            
            // In design mode the grid is filled with the first view model repeated, so one
            // instance shows in every slot. Extra slots are removed from the end.
            if (IsDesignMode)
            {
                var viewModel = ViewModels.FirstOrDefault();
                if (viewModel == null)
                {
                    return;
                }

                viewModel.GraphHeight = size.Height;
                viewModel.GraphWidth = size.Width;
                
                // If the count is already right and no resize is forced, the size is still applied
                // but SizedItems is left unchanged.
                if (graphCount == SizedItems.Count && !forceResize)
                {
                    return;
                }

                if (graphCount > SizedItems.Count)
                {
                    while (graphCount - SizedItems.Count > 0)
                    {
                        SizedItems.Add(viewModel);
                    }
                }
                else
                {
                    while (SizedItems.Count - graphCount > 0)
                    {
                        SizedItems.RemoveAt(graphCount);
                    }
                }

                return;
            }


            // Outside design mode every graph gets the new size. Graphs whose index is below
            // graphCount are added to SizedItems if they are missing, and the rest are removed.
            // With 5 tests and a GraphCount of 4, the fifth test is kept in ViewModels but not
            // shown.
            for (var i = 0; i < ViewModels.Count; i++)
            {
                var graph = ViewModels[i];
                graph.GraphHeight = size.Height;
                graph.GraphWidth = size.Width;

                if (i >= graphCount && SizedItems.Contains(graph))
                    SizedItems.Remove(graph);
                else if (i < graphCount && !SizedItems.Contains(graph))
                    SizedItems.Add(graph);
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            configuration.PropertyChanged -= ConfigurationPropertyChanged;
            // The graph view models are disposed here, each of which also disposes its chart view
            // model. Both lists are then cleared so that no bound view keeps a disposed item.
            ViewModels.ForEach(vm => vm.Dispose());
            ViewModels.Clear();
            SizedItems.Clear();
            // The configuration is disposed only outside design time.
            if (!dataProvider.IsDesignTime)
            {
                configuration?.Dispose();
            }
        }
    }
}

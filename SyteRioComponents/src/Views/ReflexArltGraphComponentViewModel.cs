/*
 * Presents ARLT reflex graphs as a report component. The constructor wraps the configuration in a
 * PrincipalHolder, whose Principal later supplies RowCount, and builds a
 * VariableGraphListViewModel in GraphMode.Arlt from the same configuration and data provider. The
 * ViewModels pair collection starts empty here. Dispose releases the graph list, then the holder,
 * then each pair in the collection, and the base component last.
 */
using System.Collections.ObjectModel;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Views.Reflex;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.ARLT;
using ValbeLia.IxtadorCoreReporting.Views;

namespace ValbeLia.SyteRio.Views
{
    public class ReflexArltGraphComponentViewModel : ReportComponentViewModel
    {
        private readonly PrincipalHolder<ReflexArltGraphConfiguration> configurationHolder;

        public ReflexArltGraphComponentViewModel(ReflexArltGraphConfiguration configuration, IDataProvider dataProvider, Size size, bool designMode)
        {
            this.designMode = designMode;

            configurationHolder = new PrincipalHolder<ReflexArltGraphConfiguration>(configuration);

            ViewModels = new ObservableCollection<ReflexPairViewModel<ArltDataViewModel>>();

            VariableGraphListViewModel = new VariableGraphListViewModel(configuration, dataProvider, GraphMode.Arlt, size, designMode);
        }

        public ObservableCollection<ReflexPairViewModel<ArltDataViewModel>> ViewModels { get; }

        public VariableGraphListViewModel VariableGraphListViewModel { get; set; }

        /// <summary>
        /// Called when GraphComponent resizes - this lets graph rendering catch up to new size
        /// </summary>
        public override void OnResizeEnded(Size newSize)
        {
            // Forwards with no null check, so VariableGraphListViewModel must still be set when a
            // resize ends.
            VariableGraphListViewModel.OnResizeEnded(newSize);
        }

        public int RowCount
        {
            get
            {
                // Read through the holder on each call, so it reflects the configuration's current
                // GraphLayout rather than a value captured at construction.
                return configurationHolder.Principal.GraphLayout.Rows;
            }
        }

        public override void Dispose()
        {
            VariableGraphListViewModel?.Dispose();
            configurationHolder?.Dispose();

            if (ViewModels != null)
            {
                // Each pair is disposed before the collection is cleared, and null entries are
                // skipped.
                foreach (ReflexPairViewModel<ArltDataViewModel> pairViewModel in ViewModels)
                {
                    pairViewModel?.Dispose();
                }

                ViewModels?.Clear();
            }

            base.Dispose();
        }
    }
}

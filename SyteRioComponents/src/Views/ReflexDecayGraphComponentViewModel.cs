/*
 * Presents reflex decay graphs as a report component. The configuration is wrapped in a
 * PrincipalHolder that later answers RowCount, and a VariableGraphListViewModel in GraphMode.Decay
 * is built from the configuration, data provider, size and design flag. Resize notices go to that
 * list. Dispose releases the holder and then the list before the base component.
 */
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Views.Reflex;
using ValbeLia.IxtadorCoreReporting.Views;

namespace ValbeLia.SyteRio.Views
{
    public class ReflexDecayGraphComponentViewModel : ReportComponentViewModel
    {
        private readonly PrincipalHolder<ReflexDecayGraphConfiguration> configurationHolder;
        private IDataProvider dataProvider;

        public ReflexDecayGraphComponentViewModel(ReflexDecayGraphConfiguration configuration, IDataProvider dataProvider, Size size, bool designMode)
        {
            configurationHolder = new PrincipalHolder<ReflexDecayGraphConfiguration>(configuration);

            this.designMode = designMode;
            this.dataProvider = dataProvider;

            VariableGraphListViewModel = new VariableGraphListViewModel(configuration, dataProvider, GraphMode.Decay, size, designMode);
        }

        public VariableGraphListViewModel VariableGraphListViewModel { get; set; }

        /// <summary>
        /// Called when GraphComponent resizes - this lets graph rendering catch up to new size
        /// </summary>
        public override void OnResizeEnded(Size newSize)
        {
            // Forwarded without a null check, so the graph list must not have been set to null.
            VariableGraphListViewModel.OnResizeEnded(newSize);
        }

        public int RowCount
        {
            get
            {
                // Looked up on every read, so a change to the configuration's GraphLayout shows in
                // the next RowCount.
                return configurationHolder.Principal.GraphLayout.Rows;
            }
        }

        public override void Dispose()
        {
            configurationHolder?.Dispose();
            VariableGraphListViewModel?.Dispose();

            base.Dispose();
        }
    }
}

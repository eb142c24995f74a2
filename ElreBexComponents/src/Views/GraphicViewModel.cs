/*
 * Report block view model that shows a graphic component's image and offers one task that replaces
 * it. If the graphic raises PropertyChanged, the base OnPropertyChangedEvent handler is attached,
 * so changes to the graphic reach the view. The task shows a file dialog and stores the chosen
 * file's raw bytes in GraphicRawImage. Dispose detaches the handler and clears the task list.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using Microsoft.Win32;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Components;
using ValbeLia.ElreBex.Properties;

namespace ValbeLia.ElreBex.Views
{
    /// <summary>
    /// Shows the graphic block's picture; its "Select graphic" task puts a picture file's bytes
    /// into the block.
    /// </summary>
    public class GraphicViewModel : ReportComponentViewModel
    {
        private readonly IGraphicComponent graphic;

        public GraphicViewModel(IReportComponentConfiguration componentConfiguration, IGraphicComponent graphic, IDataProvider dataProvider)
            : base(componentConfiguration)
        {
            this.graphic = graphic;
            designMode = dataProvider.IsDesignTime;
            // Only graphics that implement INotifyPropertyChanged get the handler; the same test
            // in Dispose removes it again.
            if (graphic is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += OnPropertyChangedEvent;
            }

            tasks.Add(new ReportComponenTask { Label = Resources.SelectGraphicPhrase, Task = SelectGraphic });
        }

        public ImageSource Image => graphic.Image;

        public string Header => string.Empty;

        private void SelectGraphic()
        {
            // A single filter entry whose label and pattern are the same list of picture
            // extensions.
            var dialog = new OpenFileDialog { Title = Resources.SelectGraphicPhrase, Filter = "*.png;*.jpg;*.jpeg;*.bmp;*.gif|*.png;*.jpg;*.jpeg;*.bmp;*.gif" };
            // ShowDialog returns a nullable bool, so only an explicit true counts; a cancelled
            // dialog leaves the graphic unchanged.
            if (dialog.ShowDialog() == true)
            {
                // The whole file is read into memory; a file that cannot be read throws here.
                graphic.GraphicRawImage = File.ReadAllBytes(dialog.FileName);
            }
        }

        public override void Dispose()
        {
            if (graphic is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged -= OnPropertyChangedEvent;
            }

            tasks.Clear();
            base.Dispose();
        }
    }
}

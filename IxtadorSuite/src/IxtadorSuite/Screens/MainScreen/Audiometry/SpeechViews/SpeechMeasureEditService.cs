/*
 * Opens a modal, resizable 420 by 450 window to edit one speech point of a speech measure for one
 * ear, and reports whether the dialog closed with a true result.
 */
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Services;

using Properties = ValbeLia.IxtadorSuite.Properties;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    ///<summary>
    ///Used to service edit a speech measure.
    ///</summary>
    public class SpeechMeasureEditService : IDialogService
    {
        private readonly SpeechMeasure speechMeasure;
        private readonly SpeechPoint speechPoint;
        private readonly Ear ear;

        /// <summary>
        /// The arguments are only stored here. A fresh edit view model is built from them on every
        /// ShowDialog call.
        /// </summary>
        public SpeechMeasureEditService(Ear ear, SpeechMeasure speechMeasure, SpeechPoint speechPoint)
        {
            this.ear = ear;
            this.speechMeasure = speechMeasure;
            this.speechPoint = speechPoint;
        }

        public bool ShowDialog()
        {
            // The view model lives only as long as the dialog and is disposed once ShowDialog
            // returns or throws.
            using (var svm = new SpeechMeasureEditViewModel(ear, speechMeasure, speechPoint))
            {
                var svw = new SpeechMeasureEditView();

                var w = WindowBuilder.CreateWindow(Properties.Resources.SpeechEditPhrase, svw, svm,
                    null, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                w.ResizeMode = System.Windows.ResizeMode.CanResize;
                w.Width = 420;
                w.Height = 450;

                var result = w.ShowDialog();
                // Window.ShowDialog returns a nullable bool. Both false and null map to false, so
                // only an explicit true counts as confirmed.
                return (result.HasValue && result.Value);
            }
        }
    }
}

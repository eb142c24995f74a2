/*
 * Pairs the speech audiogram table with a speech audiogram graph, both fed from the main office's
 * current session. A private session holder follows that session: a session swap on the main
 * office replaces the holder's principal, and any property change on the held session redraws the
 * graph. The table keeps its own subscription to the main office, so this class drives only the
 * graph, except in Refresh, which reloads both.
 */
using System.ComponentModel;
using System.Linq;
using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using Ixtador.Audiogram.ViewModels;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    public class SpeechAudiogramViewModel : ViewModel
    {
        private readonly PrincipalHolder<Session> sessionHolder;
        private readonly IMainOffice mainOffice;
        public SpeechAudiogramViewModel(IMainOffice mainOffice)
        {
            this.Name = Resources.SpeechAudiogramPhrase;
            this.mainOffice = ArgumentUtil.VerifyMandatoryArgument(mainOffice, "mainOffice");
            // Principal is assigned before the handler is attached, and the graph for the first
            // session is drawn by the explicit call at the end of the constructor.
            sessionHolder = new PrincipalHolder<Session>();
            sessionHolder.Principal = (Session)mainOffice.Session;
            sessionHolder.PrincipalsPropertiesChanged += SessionHolderOnPrincipalsPropertiesChanged;

            SpeechAudiogramTableViewModel = new SpeechAudiogramTableViewModel(mainOffice);
            // This type is fully qualified because the graph view model has the same name as this
            // class. Crosshairs are turned off for this view.
            GraphViewModel = new Ixtador.Audiogram.ViewModels.SpeechAudiogramViewModel {ShowCrosshairs = false};

            mainOffice.PropertyChanged += OnMainOfficePropertyChanged;

            SpeechAudiogramComponentViewModel.UpdateGraphData(GraphViewModel, sessionHolder.Principal);
        }

        public Ixtador.Audiogram.ViewModels.SpeechAudiogramViewModel GraphViewModel { get; }

        public SpeechAudiogramTableViewModel SpeechAudiogramTableViewModel { get; }

        public void Refresh()
        {
            SpeechAudiogramTableViewModel.UpdateData();
            SpeechAudiogramComponentViewModel.UpdateGraphData(GraphViewModel, sessionHolder.Principal);
        }

        private void OnMainOfficePropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // If we got a new session from the main office, switch over to it
            if (propertyChangedEventArgs.PropertyName == MainOffice.SessionPropertyName)
            {
                sessionHolder.Principal = (Session)mainOffice.Session;
            }
        }

        private void SessionHolderOnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            SpeechAudiogramComponentViewModel.UpdateGraphData(GraphViewModel, sessionHolder.Principal);
        }
    }
}

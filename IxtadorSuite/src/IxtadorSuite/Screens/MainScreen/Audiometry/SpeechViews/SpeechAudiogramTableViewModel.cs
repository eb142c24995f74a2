/*
 * Shows the speech audiogram table for the session the main office currently holds. Whenever the
 * main office reports a new session, the inherited session holder is pointed at it, and Refresh
 * reloads the rows when asked.
 */
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    public class SpeechAudiogramTableViewModel : SpeechRolloverTableViewModel
    {
        private readonly IMainOffice mainOffice;

        /// <summary>
        /// The base call reads mainOffice with ?., so a null argument hands a null session to the
        /// base constructor and is then rejected by the check below, instead of failing with a null
        /// reference here.
        /// </summary>
        public SpeechAudiogramTableViewModel(IMainOffice mainOffice)
            : base((Session)(mainOffice?.Session))
        {
            this.mainOffice = ArgumentUtil.VerifyMandatoryArgument(mainOffice, "mainOffice");

            mainOffice.PropertyChanged += OnMainOfficePropertyChanged;

            this.Name = Resources.TableHeaderPhrase;
        }

        public void Refresh()
        {
            this.UpdateData();
        }


        private void OnMainOfficePropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // If we got a new session from the main office, switch over to it
            if (propertyChangedEventArgs.PropertyName == MainOffice.SessionPropertyName)
            {
                SessionHolder.Principal = (Session)mainOffice.Session;
            }
        }
    }
}

/*
 * Opens a MAPI mail dialog with the given file attached, using the Report resource and an empty
 * string for the message.
 */
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Services
{
    public class EmailService : IEmailService
    {
        #region Public

        public void SendAttachment(string fileName)
        {
            // A null or empty file name returns without showing any dialog.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            var message = new MapiMailMessage(Resources.Report, string.Empty);

            message.Files.Add(fileName);

            message.ShowDialog();
        }

        #endregion
    }
}

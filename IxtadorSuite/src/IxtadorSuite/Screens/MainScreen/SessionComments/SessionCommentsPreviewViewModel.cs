/*
 * Shows the clinical and general comments of MainOffice's current session infos as plain text,
 * converting RTF on every read. Nothing is cached. When either session info changes on MainOffice,
 * both comment properties are raised so that bindings read them again.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.SessionComments
{
    using System.ComponentModel;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;

    /// <summary>
    /// View model of the information panel's session comments preview: the clinical and general
    /// comments of the open session as plain text.
    /// </summary>
    public class SessionCommentsPreviewViewModel : ViewModel
    {
        private bool isExpanded;

        public SessionCommentsPreviewViewModel()
        {
            MainOffice.Instance.PropertyChanged += OnMainOfficePropertyChanged;
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // The change is raised on every set, even when the value is the same.
                isExpanded = value;
                RaisePropertyChangedEvent(nameof(IsExpanded));
            }
        }

        /// <summary>
        /// When there is no session info, null is passed to ToPlainText.
        /// </summary>
        public string ClinicalComments => ToPlainText(MainOffice.Instance.CurrentClinicalSessionInfo?.Comments);

        public string GeneralComments => ToPlainText(MainOffice.Instance.CurrentGeneralSessionInfo?.Comments);

        private static string ToPlainText(string comments)
        {
            // Text that is not recognised as RTF is returned unchanged.
            return StringUtil.IsRtfText(comments) ? comments.RtfToPlainText() : comments;
        }

        private void OnMainOfficePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both properties are raised together, whichever of the two session infos changed.
            if (e.PropertyName == MainOffice.CurrentClinicalSessionInfoPropertyName || e.PropertyName == MainOffice.CurrentGeneralSessionInfoPropertyName)
            {
                RaisePropertyChangedEvent(nameof(ClinicalComments));
                RaisePropertyChangedEvent(nameof(GeneralComments));
            }
        }
    }
}

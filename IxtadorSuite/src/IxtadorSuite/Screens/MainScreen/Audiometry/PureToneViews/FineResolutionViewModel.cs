/*
 * Backs a fine-resolution view with one child per ear, and both children read the session through
 * a single shared holder. The constructor fills that holder from the main office, creates the
 * primary-ear child and its opposite, and registers handlers on a second holder that wraps the
 * main office. When the session changes, only the shared holder's content is replaced, so both
 * children see the new session without being recreated. The ear-order flag is mirrored the same
 * way, while the ears given to the children stay as set at construction.
 */
using System.ComponentModel;

using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.PureToneViews
{
    public class FineResolutionViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// This holder is passed to both ear children, which is how a session change reaches them.
        /// </summary>
        private readonly PrincipalHolder<Session> sessionHolder = new PrincipalHolder<Session>();

        private readonly PrincipalHolder<IMainOffice> mainOfficeHolder = new PrincipalHolder<IMainOffice>();

        private bool isPrimaryEarFirst;

        #endregion Fields

        #region Ctor

        public FineResolutionViewModel(IMainOffice mainOffice)
        {
            // The cast throws if the main office's session is not a Session; a null session passes
            // through as null.
            sessionHolder.Principal = (Session) mainOffice.Session;
            PrimaryEarViewModel = new FineResolutionEarViewModel(sessionHolder, mainOffice.PrimaryEar);
            SecondaryEarViewModel = new FineResolutionEarViewModel(sessionHolder, EarUtil.GetOtherEar(mainOffice.PrimaryEar));
            mainOfficeHolder.Add(x => x.Session, OnSessionChanged);
            mainOfficeHolder.Add(x => x.IsPrimaryEarFirst, OnIsPrimaryEarChanged);
            mainOfficeHolder.Principal = mainOffice;
            // The ear order is copied directly here; later values come from the handler registered
            // above.
            IsPrimaryEarFirst = mainOffice.IsPrimaryEarFirst;
        }

        #endregion Ctor

        #region Properties

        public bool IsPrimaryEarFirst
        {
            get { return isPrimaryEarFirst; }
            set { SetProperty(ref isPrimaryEarFirst, value); }
        }

        public FineResolutionEarViewModel PrimaryEarViewModel { get; }

        public FineResolutionEarViewModel SecondaryEarViewModel { get; }

        #endregion Properties

        #region Methods

        public void Refresh()
        {
            PrimaryEarViewModel.Refresh();
            SecondaryEarViewModel.Refresh();
        }

        #endregion Methods

        #region Private Methods

        private void OnSessionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Replaces only the holder's principal, so the two ear children keep their identity
            // and ear.
            sessionHolder.Principal = (Session) mainOfficeHolder.Principal.Session;
        }

        private void OnIsPrimaryEarChanged(object sender, PropertyChangedEventArgs e)
        {
            IsPrimaryEarFirst = mainOfficeHolder.Principal.IsPrimaryEarFirst;
        }

        #endregion Private Methods

        #region Overrides of ViewModel

        public override void Dispose()
        {
            base.Dispose();
            // Removes the same two handlers the constructor registered, then disposes both ear
            // children.
            mainOfficeHolder.Remove(x => x.Session, OnSessionChanged);
            mainOfficeHolder.Remove(x => x.IsPrimaryEarFirst, OnIsPrimaryEarChanged);
            PrimaryEarViewModel.Dispose();
            SecondaryEarViewModel.Dispose();
        }

        #endregion Overrides of ViewModel
    }
}

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using System;
using System.ComponentModel;
using System.Linq;
using IxtadorOtoscopyModel = ValbeLia.IxtadorOtoscopy.Domain.Model;
using OtoscopyTest = ValbeLia.IxtadorOtoscopy.Domain.ModelEntities.Otoscopy;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Otoscopy
{
    /// <summary>
    /// OtoscopyViewModel Class definition
    /// </summary>
    public class OtoscopyViewModel : ViewModel
    {
        private static readonly string SelectedTabIndexPropertyName = "SelectedTabIndex";
        private readonly Property<int> selectedTabIndexProperty;
        private readonly PropertyFactory<OtoscopyViewModel> propertyFactory;
        private IDataProvider dataProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OtoscopyViewModel" /> class.
        /// </summary>
        /// <param name="primaryEar">The primary ear.</param>
        /// <param name="dataProvider">The data provider.</param>
        public OtoscopyViewModel(Ear primaryEar, IDataProvider dataProvider)
        {
            this.propertyFactory = new PropertyFactory<OtoscopyViewModel>(OnPropertyChangedEvent);
            // The selected tab starts at 0, the first tab, which is the canal tab given the order
            // the tabs are built in.
            this.propertyFactory.CreateProperty(SelectedTabIndexPropertyName, out this.selectedTabIndexProperty, 0);

            Name = Resources.OtoscopyPhrase;
            // Each tab pairs two image types, for canal, outer ear and other. All three tabs start
            // from the same primary ear and share the data provider.
            CanalEarTabItemViewModel = new OtoscopyTestEarTabItemViewModel<OtoscopyViewModel>(primaryEar, IxtadorOtoscopyModel.ImageType.Canal1, IxtadorOtoscopyModel.ImageType.Canal2, dataProvider);
            OuterEarTabItemViewModel = new OtoscopyTestEarTabItemViewModel<OtoscopyViewModel>(primaryEar, IxtadorOtoscopyModel.ImageType.OuterEar1, IxtadorOtoscopyModel.ImageType.OuterEar2, dataProvider);
            OtherTabItemViewModel = new OtoscopyTestEarTabItemViewModel<OtoscopyViewModel>(primaryEar, IxtadorOtoscopyModel.ImageType.Other1, IxtadorOtoscopyModel.ImageType.Other2, dataProvider);

            this.dataProvider = dataProvider;
            // Any change to the session's principal properties sends the view back to the first
            // tab.
            this.dataProvider.SessionHolder.PrincipalsPropertiesChanged += OnSessionTestsChangedEvent;
        }

        /// <summary>
        /// Gets or sets the index of the selected tab.
        /// </summary>
        /// <value>
        /// The index of the selected tab.
        /// </value>
        public int SelectedTabIndex
        {
            get { return this.selectedTabIndexProperty.Value; }
            set { this.selectedTabIndexProperty.Value = value; }
        }

        /// <summary>
        /// Gets the otoscopy.
        /// </summary>
        /// <value>
        /// The otoscopy.
        /// </value>
        public Test CurrentTest
        {
            get
            {
                var current = MainOffice.Instance.Session;
                // This returns the session's first otoscopy test whatever its ear, or null when
                // there is no session or no such test.
                return current?.FindTests<OtoscopyTest>(null).FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets the canal outer ear tab item view model.
        /// </summary>
        /// <value>
        /// The canal outer ear tab item view model.
        /// </value>
        public OtoscopyTestEarTabItemViewModel<OtoscopyViewModel> CanalEarTabItemViewModel { get; }

        /// <summary>
        /// Gets the otoscopy outer ear tab item view model.
        /// </summary>
        /// <value>
        /// The otoscopy outer ear tab item view model.
        /// </value>
        public OtoscopyTestEarTabItemViewModel<OtoscopyViewModel> OuterEarTabItemViewModel { get; }

        /// <summary>
        /// Gets the other tab item view model.
        /// </summary>
        /// <value>
        /// The otoscopy other tab item view model.
        /// </value>
        public OtoscopyTestEarTabItemViewModel<OtoscopyViewModel> OtherTabItemViewModel { get; }

        /// <summary>
        /// Called when [session tests changed event].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnSessionTestsChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            // reset tab to the begining
            SelectedTabIndex = 0;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public override void Dispose()
        {
            // The property factory is disposed before the event handler is removed. The three tab
            // view models are not disposed here.
            this.propertyFactory.Dispose();

            // The null checks let Dispose run even when the provider or its session holder is
            // gone.
            if (this.dataProvider?.SessionHolder != null)
            {
                this.dataProvider.SessionHolder.PrincipalsPropertiesChanged -= OnSessionTestsChangedEvent;
            }
            base.Dispose();
        }
    }
}

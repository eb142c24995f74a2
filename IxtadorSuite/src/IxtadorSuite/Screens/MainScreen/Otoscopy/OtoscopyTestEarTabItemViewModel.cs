using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using System.ComponentModel;
using IxtadorOtoscopyModel = ValbeLia.IxtadorOtoscopy.Domain.Model;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Otoscopy
{
    /// <summary>
    /// OtoscopyTestEarTabItemViewModel Class definition
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class OtoscopyTestEarTabItemViewModel<T> : ViewModel where T : OtoscopyViewModel
    {
        private readonly PrincipalHolder<MainOffice> mainOfficeHolder;
        private readonly PropertyFactory<OtoscopyTestEarTabItemViewModel<T>, MainOffice> mainOfficePropertyFactory;
        private readonly PrincipalProperty<MainOffice, bool> isPrimaryEarFirstProperty;

        private static readonly string PrimaryEarViewModelPropertyName = "OtoscopyPrimaryEarViewModel";

        private static readonly string SecondaryEarViewModelPropertyName = "OtoscopySecondaryEarViewModel";

        private readonly PropertyFactory<OtoscopyTestEarTabItemViewModel<T>> propertyFactory;
        private readonly Property<OtoscopyTestEarViewModel> primaryEarViewModelProperty;
        private readonly Property<OtoscopyTestEarViewModel> secondaryEarViewModelProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="OtoscopyTestEarTabItemViewModel{T}" /> class.
        /// </summary>
        /// <param name="primaryEar">The primary ear.</param>
        /// <param name="imageType1">The image type1.</param>
        /// <param name="imageType2">The image type2.</param>
        /// <param name="dataProvider">The data provider.</param>
        public OtoscopyTestEarTabItemViewModel(Ear primaryEar, IxtadorOtoscopyModel.ImageType imageType1, IxtadorOtoscopyModel.ImageType imageType2, IDataProvider dataProvider)
        {
            // The holder wraps the MainOffice singleton so that IsPrimaryEarFirst can follow its
            // change notifications.
            this.mainOfficeHolder = new PrincipalHolder<MainOffice>
            {
                Principal = MainOffice.Instance
            };
            this.mainOfficePropertyFactory = this.CreatePropertyFactory(this.mainOfficeHolder);
            // IsPrimaryEarFirst is taken from MainOffice and raises this view model's own
            // PropertyChanged when MainOffice changes it.
            this.mainOfficePropertyFactory.CreateProperty(p => p.IsPrimaryEarFirst, m => m.IsPrimaryEarFirst, out this.isPrimaryEarFirstProperty);

            this.propertyFactory = new PropertyFactory<OtoscopyTestEarTabItemViewModel<T>>(this.OnPropertyChangedEvent);

            // The primary pane starts on the ear passed in, and the secondary pane on the other
            // ear. Both panes show the same two image types.
            this.propertyFactory.CreateProperty(PrimaryEarViewModelPropertyName, out this.primaryEarViewModelProperty, new OtoscopyTestEarViewModel(primaryEar, imageType1, imageType2, dataProvider));
            this.propertyFactory.CreateProperty(SecondaryEarViewModelPropertyName, out this.secondaryEarViewModelProperty, new OtoscopyTestEarViewModel(primaryEar.GetOtherEar(), imageType1, imageType2, dataProvider));
            // This static subscription is not removed in Dispose, so the configuration object
            // keeps a reference to this instance.
            Configuration.Instance.PropertyChanged += OnConfigurationPropertyChanged;
        }

        /// <summary>
        /// Gets a value indicating whether the primary ear is shown first.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the primary ear is shown first; otherwise, <c>false</c>.
        /// </value>
        public bool IsPrimaryEarFirst
        {
            get { return this.isPrimaryEarFirstProperty.Value; }
        }

        /// <summary>
        /// Gets the otoscopy first ear view model.
        /// </summary>
        /// <value>
        /// The otoscopy first ear view model.
        /// </value>
        public OtoscopyTestEarViewModel OtoscopyPrimaryEarViewModel
        {
            get { return this.primaryEarViewModelProperty.Value; }
        }

        /// <summary>
        /// Gets the otoscopy second ear view model.
        /// </summary>
        /// <value>
        /// The otoscopy second ear view model.
        /// </value>
        public OtoscopyTestEarViewModel OtoscopySecondaryEarViewModel
        {
            get { return this.secondaryEarViewModelProperty.Value; }
        }

        /// <summary>
        /// Creates the property factory.
        /// </summary>
        /// <typeparam name="TPrincipalType">The type of the principal type.</typeparam>
        /// <param name="principalHolder">The principal holder.</param>
        /// <returns></returns>
        private PropertyFactory<OtoscopyTestEarTabItemViewModel<T>, TPrincipalType> CreatePropertyFactory<TPrincipalType>(PrincipalHolder<TPrincipalType> principalHolder)
            where TPrincipalType : class, INotifyPropertyChanged
        {
            return new PropertyFactory<OtoscopyTestEarTabItemViewModel<T>, TPrincipalType>(principalHolder, OnPropertyChangedEvent);
        }

        /// <summary>
        /// Called when [configuration property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the whole general configuration is acted on; changes to other
            // configuration properties are ignored.
            if (e.PropertyName != Configuration.GeneralConfigurationPropertyName)
            {
                return;
            }

            var ear = Configuration.Instance.GeneralConfiguration.PrimaryEar;
            // Nothing changes when the preferred ear is Both or is already the primary pane's ear.
            // This keeps the panes from swapping when nothing changed, and keeps Both from being
            // given to a pane.
            if (ear.EqualsOneOf(Ear.Both, this.OtoscopyPrimaryEarViewModel.Ear))
            {
                return;
            }

            // The secondary pane always gets the other ear, so the two panes never show the same
            // side.
            this.OtoscopyPrimaryEarViewModel.Ear = ear;
            this.OtoscopySecondaryEarViewModel.Ear = ear.GetOtherEar();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // The holder is disposed before its factory. The child ear view models are not
            // disposed here, and neither is the configuration handler.
            this.mainOfficeHolder.Dispose();
            this.mainOfficePropertyFactory.Dispose();
        }
    }
}

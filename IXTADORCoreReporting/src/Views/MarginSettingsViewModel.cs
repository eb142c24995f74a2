/*
 * Edits four margin values through bindable view-model properties and writes them back to a
 * MarginSettings object on request. The constructor wraps the settings in a PrincipalHolder,
 * passes the holder's change notifications on as this view model's own, and seeds each property
 * with the current margin. Edits stay in the properties until SaveChanges copies them into the
 * held settings.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class MarginSettingsViewModel : ViewModel
    {
        public MarginSettingsViewModel(MarginSettings marginSettings)
        {
            marginSettingsHolder = new PrincipalHolder<MarginSettings>(marginSettings);
            // Changes reported by the held settings are raised through OnPropertyChangedEvent, the
            // same handler the property factory uses for edits.
            marginSettingsHolder.PrincipalsPropertiesChanged += OnPropertyChangedEvent;
            propertyFactory = new ViewModelPropertyFactory<MarginSettingsViewModel>(OnPropertyChangedEvent);
            // Each property starts at the matching current margin and comes back through its out
            // field.
            propertyFactory.CreateProperty(LeftMarginPropertyName, string.Empty, string.Empty, out leftMarginProperty, marginSettings.LeftMargin);
            propertyFactory.CreateProperty(TopMarginPropertyName, string.Empty, string.Empty, out topMarginProperty, marginSettings.TopMargin);
            propertyFactory.CreateProperty(RightMarginPropertyName, string.Empty, string.Empty, out rightMarginProperty, marginSettings.RightMargin);
            propertyFactory.CreateProperty(BottomMarginPropertyName, string.Empty, string.Empty, out bottomMarginProperty, marginSettings.BottomMargin);
        }

        public ViewModelProperty<double> LeftMargin => leftMarginProperty;
        public ViewModelProperty<double> TopMargin => topMarginProperty;
        public ViewModelProperty<double> RightMargin => rightMarginProperty;
        public ViewModelProperty<double> BottomMargin => bottomMarginProperty;

        /// <summary>
        /// Copies all four values into the held settings; before this runs, the settings keep their
        /// original margins.
        /// </summary>
        public void SaveChanges()
        {
            marginSettingsHolder.Principal.LeftMargin = leftMarginProperty.Value;
            marginSettingsHolder.Principal.TopMargin = topMarginProperty.Value;
            marginSettingsHolder.Principal.RightMargin = rightMarginProperty.Value;
            marginSettingsHolder.Principal.BottomMargin = bottomMarginProperty.Value;
        }

        public bool IsChanged()
        {
            // Returns false whatever the four properties hold.
            return false;
        }

        public void ResetIsChanged()
        {
        }

        /// <summary>
        /// Releases the property factory and the holder, then detaches the handler added in the
        /// constructor.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            marginSettingsHolder.Dispose();
            marginSettingsHolder.PrincipalsPropertiesChanged -= OnPropertyChangedEvent;
        }

        /// <summary>
        /// Static initializers run before the first instance is built, so these names are set when
        /// the constructor creates the properties.
        /// </summary>
        public static readonly string LeftMarginPropertyName = TypeUtil.GetPropertyName<MarginSettingsViewModel>(x => x.LeftMargin);
        public static readonly string TopMarginPropertyName = TypeUtil.GetPropertyName<MarginSettingsViewModel>(x => x.TopMargin);
        public static readonly string RightMarginPropertyName = TypeUtil.GetPropertyName<MarginSettingsViewModel>(x => x.RightMargin);
        public static readonly string BottomMarginPropertyName = TypeUtil.GetPropertyName<MarginSettingsViewModel>(x => x.BottomMargin);

        private readonly ViewModelProperty<double> leftMarginProperty;
        private readonly ViewModelProperty<double> topMarginProperty;
        private readonly ViewModelProperty<double> rightMarginProperty;
        private readonly ViewModelProperty<double> bottomMarginProperty;
        private PrincipalHolder<MarginSettings> marginSettingsHolder;
        private ViewModelPropertyFactory<MarginSettingsViewModel> propertyFactory;
    }
}

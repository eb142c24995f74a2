using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Views
{
    /// <summary>
    /// Shows a configured line whose thickness and colour mirror the configuration and whose dash
    /// pattern is derived from the dash and gap lengths.
    /// </summary>
    public class LineViewModel : ReportComponentViewModel
    {
        private static readonly string DashArrayPropertyName = ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName<LineViewModel>(x => x.DashArray);

        /// <summary>
        /// React to changes in the principal (configuration).
        /// </summary>
        private readonly PrincipalHolder<LineConfiguration> configurationHolder;

        /// <summary>
        /// Thickness of line stroke.
        /// </summary>
        private readonly PrincipalProperty<LineConfiguration, int> thicknessProperty;

        /// <summary>
        /// Color of line.
        /// </summary>
        private readonly PrincipalProperty<LineConfiguration, string> colorProperty;

        /// <summary>
        /// Custom holder for dependent calculated property.
        /// </summary>
        private readonly ViewModelProperty<string> dashArrayProperty;

        /// <summary>
        /// Factory to generate and manage dependent calculated property.
        /// </summary>
        private ViewModelPropertyFactory<LineViewModel> vmPropertyFactory;

        /// <summary>
        /// Factory to generate and manage property holders for configuration.
        /// </summary>
        private PropertyFactory<LineViewModel, LineConfiguration> propertyFactory;

        public LineViewModel(LineConfiguration configuration, IDataProvider dataProvider)
        {
            configurationHolder = new PrincipalHolder<LineConfiguration>(configuration);
            designMode = dataProvider.IsDesignTime;
            
            // Establish dependent calculated property for "DashArray".
            propertyFactory = new PropertyFactory<LineViewModel, LineConfiguration>(configurationHolder, OnPropertyChangedEvent);
            propertyFactory.CreateProperty(p => p.Thickness, m => m.Thickness, out thicknessProperty);
            propertyFactory.CreateProperty(p => p.Color, m => m.Color, out colorProperty);
            // Dash and gap lengths are not exposed directly; either change rebuilds DashArray, so
            // both must be watched.
            configurationHolder.Add(x => x.StrokeDashLength, OnDashArrayPropertyChanged);
            configurationHolder.Add(x => x.StrokeGapLength, OnDashArrayPropertyChanged);
            vmPropertyFactory = new ViewModelPropertyFactory<LineViewModel>(OnPropertyChangedEvent);
            // Seeds DashArray from the configuration as it is now, so the first value is correct
            // before any change event; a dash of 4 and a gap of 2 give "4,2".
            vmPropertyFactory.CreateProperty(DashArrayPropertyName, string.Empty, string.Empty, out dashArrayProperty,
                $"{configuration.StrokeDashLength},{configuration.StrokeGapLength}");
        }

        /// <summary>
        /// Gets the color of the line.
        /// </summary>
        public string Color
        {
            get
            {
                return colorProperty.Value;
            }
        }

        /// <summary>
        /// Gets the thickness of the line.
        /// </summary>
        public int Thickness
        {
            get
            {
                return thicknessProperty.Value;
            }
        }


        /// <summary>
        /// Gets the "dash-array" pattern for line.
        /// </summary>
        public string DashArray
        {
            get
            {
                return dashArrayProperty.Value;
            }
            private set
            {
                dashArrayProperty.Value = value;
            }
        }

        /// <summary>
        /// Clean up property holders.
        /// </summary>
        public override void Dispose()
        {
            // Detach the dash handlers before disposing the holder so no late change reaches a
            // disposed view model.
            configurationHolder.Remove(x => x.StrokeDashLength, OnDashArrayPropertyChanged);
            configurationHolder.Remove(x => x.StrokeGapLength, OnDashArrayPropertyChanged);
            configurationHolder.Dispose();
            
            // In design mode the configuration is not disposed here, so it stays usable.
            if (!designMode)
            {
                configurationHolder.Principal.Dispose();
            }

            propertyFactory.Dispose();
            vmPropertyFactory.Dispose();

            // Base disposal runs last, after every holder and factory this class created has been
            // released.
            base.Dispose();
        }

        /// <summary>
        /// Update the DashArray when the configuration values change.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">The property changed data for the event.</param>
        private void OnDashArrayPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler is shared by both subscriptions, so it filters on the two names it
            // rebuilds from.
            if (e.PropertyName == LineConfiguration.StrokeDashLengthPropertyName
                || e.PropertyName == LineConfiguration.StrokeGapLengthPropertyName)
            {
                // Read both lengths again rather than only the one that changed, so the pair is
                // always kept in step.
                DashArray = $"{configurationHolder.Principal.StrokeDashLength},{configurationHolder.Principal.StrokeGapLength}";
            }
        }
    }
}

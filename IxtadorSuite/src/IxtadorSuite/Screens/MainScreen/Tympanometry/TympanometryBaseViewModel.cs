/*
 * Holds the probe tone and admittance status that the tympanometry tab view models share. Both
 * live in change-notifying properties made by a PropertyFactory, which reports changes through
 * OnPropertyChangedEvent. Derived classes compare against ProbeTonePropertyName to react when the
 * tone changes.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry
{
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorTympanometry.Domain.Model;

    /// <summary>
    /// Base of the tympanometry screens' view models: the probe tone and admittance the screen shows.
    /// </summary>
    public class TympanometryBaseViewModel : ViewModel
    {
        /// <summary>
        /// The names come from lambda expressions, so they follow renames. They serve both as the
        /// factory's keys and as the strings that derived classes compare with.
        /// </summary>
        public static readonly string ProbeTonePropertyName = TypeUtil.GetPropertyName<TympanometryBaseViewModel>(x => x.ProbeTone);

        public static readonly string AdmittancePropertyName = TypeUtil.GetPropertyName<TympanometryBaseViewModel>(x => x.Admittance);

        private readonly Property<ProbeTone> probeToneProperty;
        private readonly Property<AdmittanceStatus> admittanceProperty;

        public TympanometryBaseViewModel()
        {
            var propertyFactory = new PropertyFactory<TympanometryBaseViewModel>(OnPropertyChangedEvent);
            // No starting value is passed here, so derived classes set ProbeTone themselves in
            // their constructors.
            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty);
            propertyFactory.CreateProperty(AdmittancePropertyName, out admittanceProperty);
        }

        public ProbeTone ProbeTone
        {
            get => probeToneProperty.Value;
            // Both getting and setting go through the property object that the factory created.
            set => probeToneProperty.Value = value;
        }

        public AdmittanceStatus Admittance
        {
            get => admittanceProperty.Value;
            set => admittanceProperty.Value = value;
        }
    }
}

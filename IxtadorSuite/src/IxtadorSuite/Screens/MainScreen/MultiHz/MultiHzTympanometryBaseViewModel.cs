/*
 * Extends the tympanometry view model with a multi-frequency probe tone value. The value lives in
 * a Property object that a PropertyFactory builds in the constructor, and the factory is handed
 * this class's OnPropertyChangedEvent handler. MultiHzProbeTone reads and writes go through that
 * object.
 */
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
using ValbeLia.IxtadorTympanometry.Domain.Model;


namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    public class MultiHzTympanometryBaseViewModel : TympanometryBaseViewModel
    {
        /// <summary>
        /// The name comes from the property expression, not a literal, so the key given to the
        /// factory follows any rename of MultiHzProbeTone.
        /// </summary>
        public static readonly string ProbeTonePropertyName = TypeUtil.GetPropertyName<MultiHzTympanometryBaseViewModel>(x => x.MultiHzProbeTone);

        private readonly Property<MultiHzProbeTone> probeToneProperty;

        public MultiHzTympanometryBaseViewModel()
        {
            var propertyFactory = new PropertyFactory<MultiHzTympanometryBaseViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty);
        }

        public MultiHzProbeTone MultiHzProbeTone
        {
            get { return probeToneProperty.Value; }
            set { probeToneProperty.Value = value; }
        }
    }
}

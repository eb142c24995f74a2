/*
 * View model for a TE test that adds TargetP and TePeak to OaeTestViewModel as change-notifying
 * properties. The constructor creates both through a PropertyFactory tied to
 * OnPropertyChangedEvent, and Update copies them from the test after the base update.
 */
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
    public class TeTestViewModel : OaeTestViewModel
    {
        #region Constructors

        public TeTestViewModel()
        {
            factory = new PropertyFactory<TeTestViewModel>(OnPropertyChangedEvent);
            factory.CreateProperty(TargetPPropertyName, out targetPProperty);
            factory.CreateProperty(TePeakPropertyName, out tePeakProperty);
            TestType = TestType.TE;
        }
        #endregion

        #region Properties

        public double TargetP
        {
            get => targetPProperty.Value;
            private set => targetPProperty.Value = value;
        }

        public double TePeak
        {
            get => tePeakProperty.Value;
            private set => tePeakProperty.Value = value;
        }

        /// <summary>
        /// Static initializers run before any instance constructor, so these names are set when the
        /// constructor registers the properties.
        /// </summary>
        public static string TargetPPropertyName =
            GetPropertyName(x => x.TargetP);

        public static string TePeakPropertyName =
            GetPropertyName(x => x.TePeak);
        #endregion

        #region Member Variables

        private Property<double> targetPProperty;

        private Property<double> tePeakProperty;

        private PropertyFactory<TeTestViewModel> factory;
        #endregion

        #region Methods

        public override void Update(OAEScreenerTest test)
        {
            base.Update(test);

            // A test that is not a TeTest leaves TargetP and TePeak at their previous values.
            var teTest = test as TeTest;
            if (teTest == null)
            {
                return;
            }

            TargetP = teTest.TargetP;
            TePeak = teTest.TePeak;
        }

        private static string GetPropertyName(
            Expression<System.Func<TeTestViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// The base is disposed before the factory that created this class's properties.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            factory.Dispose();
        }
        #endregion
    }
}

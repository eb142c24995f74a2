using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
    /// <summary>
    /// Contains properties for display DP results.
    /// </summary>
    public class DpTestViewModel : OaeTestViewModel
    {
        //property name
        public static string TargetP1PropertyName = GetPropertyName(x => x.TargetP1);
        public static string TargetP2PropertyName = GetPropertyName(x => x.TargetP2);

        //private variables
        private Property<double> targetP1Property;
        private Property<double> targetP2Property;

        private PropertyFactory<DpTestViewModel> propertyFactory;

        #region public properties

        /// <summary>
        /// An instance of <see cref="DpTestViewModel"/>.
        /// </summary>
        public DpTestViewModel()
        {
            // The factory has to exist before the properties are made. Each property raises
            // OnPropertyChangedEvent under the name held in the static fields above.
            propertyFactory = new PropertyFactory<DpTestViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(TargetP1PropertyName, out targetP1Property);
            propertyFactory.CreateProperty(TargetP2PropertyName, out targetP2Property);
            TestType = TestType.DP;
        }

        /// <summary>
        /// The target P1 for DP test.
        /// </summary>
        public double TargetP1
        {
            get => targetP1Property.Value;

            private set => targetP1Property.Value = value;
        }

        /// <summary>
        /// The target P2 for DP test.
        /// </summary>
        public double TargetP2
        {
            get => targetP2Property.Value;

            private set => targetP2Property.Value = value;
        }

        /// <summary>
        /// Update the ViewModel with some oae screener test.
        /// </summary>
        /// <param name="test">The OAE screener test.</param>
        public override void Update(OAEScreenerTest test)
        {
            base.Update(test);
            // For a test that is not a DpTest only the base values change, and TargetP1 and
            // TargetP2 keep what they held before.
            if (!(test is DpTest dpTest))
            {
                return;
            }

            // The setters are private, so this is the only place the targets are written.
            TargetP1 = dpTest.TargetP1;
            TargetP2 = dpTest.TargetP2;
        }

        #endregion

        #region private functions

        /// <summary>
        /// The names come from the property expression, so renaming TargetP1 or TargetP2 keeps the
        /// change notifications in step.
        /// </summary>
        private static string GetPropertyName(Expression<Func<DpTestViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        #region Property Members

        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();
        }

        #endregion
    }
}

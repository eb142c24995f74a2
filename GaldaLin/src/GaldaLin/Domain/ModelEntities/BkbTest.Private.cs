/*
 * Sets up BkbTest's four properties through a PropertyFactory bound to its change-event handler,
 * taking each initial value from a value chooser. The two group properties go through
 * ChooseSerializable with the BkbGroup type, while the other two use plain Choose. GetPropertyName
 * resolves a member name from a lambda typed against BkbTest itself.
 */
using System;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.GaldaLin.Domain.Model;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public partial class BkbTest
    {
        private void CtorHelper(IValueChooser<IBkbTest> initialValueChooser)
        {
            // This must run before the CreateProperty calls, which all use this field.
            propertyFactory = new PropertyFactory<BkbTest>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(MeasuredName, out measuredProperty, initialValueChooser.Choose(x => x.Measured));
            propertyFactory.CreateProperty(AgeGroupPropertyName, out ageGroupProperty, initialValueChooser.Choose(x => x.AgeGroup));
            // Only the group values are requested as serializable, each with typeof(BkbGroup)
            // given explicitly.
            propertyFactory.CreateProperty(Group1PropertyName, out group1Property,
                initialValueChooser.ChooseSerializable(x => x.Group1, typeof(BkbGroup)));
            propertyFactory.CreateProperty(Group2PropertyName, out group2Property,
                initialValueChooser.ChooseSerializable(x => x.Group2, typeof(BkbGroup)));
        }

        /// <summary>
        /// Resolves a member name from a lambda so the string constants follow renames.
        /// </summary>
        private static String GetPropertyName(Expression<Func<BkbTest, Object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}

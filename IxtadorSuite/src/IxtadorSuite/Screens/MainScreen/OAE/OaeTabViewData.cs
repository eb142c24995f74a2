/*
 * Adds a screener test type and an optional Type to the common tab state. Both are kept in
 * change-notifying properties made by a PropertyFactory, which reports changes through
 * OnPropertyChangedEvent.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.OAE
{
    using System;
    using System.Linq.Expressions;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorOAEScreener.Model;

    /// <summary>
    /// Per-tab state of an OAE tab (DP or TE): the screener test type and the test class it holds.
    /// </summary>
    public class OaeTabViewData : TabViewData
    {
        /// <summary>
        /// The names come from lambda expressions, so they follow renames. The factory registers
        /// the same strings as its keys.
        /// </summary>
        public static readonly string TestTypePropertyName = GetPropertyName(x => x.TestType);
        public static readonly string MyTypePropertyName = GetPropertyName(x => x.MyType);

        private readonly Property<TestType> testTypeProperty;
        private readonly Property<Type> myTypeProperty;

        public OaeTabViewData(TestType type, int index, Test test, Type myType = null)
            : base(index, test)
        {
            // The values are fixed at construction, because only getters are exposed.
            var property = new PropertyFactory<OaeTabViewData>(OnPropertyChangedEvent);
            property.CreateProperty(TestTypePropertyName, out testTypeProperty, type);
            // myType stays null when the caller passes none.
            property.CreateProperty(MyTypePropertyName, out myTypeProperty, myType);
        }

        public TestType TestType => testTypeProperty.Value;

        public Type MyType => myTypeProperty.Value;

        private static string GetPropertyName(Expression<Func<OaeTabViewData, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}

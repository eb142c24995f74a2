namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry
{
    using System;
    using System.Linq.Expressions;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;

    /// <summary>
    /// Per-tab state of a tympanometry, reflex or multi-Hz tab: the kind of test the tab shows and
    /// the test class it holds, beside the test, selection and enabled state of every tab.
    /// </summary>
    public class TympanometryTabViewData : TabViewData
    {
        public static readonly string TestTypePropertyName = GetPropertyName(x => x.TestType);
        public static readonly string MyTypePropertyName = GetPropertyName(x => x.MyType);

        private readonly Property<TympanometryTestTypes> testTypeProperty;
        private readonly Property<Type> myTypeProperty;

        public TympanometryTabViewData(TympanometryTestTypes type, int index, Test test, Type myType = null)
            : base(index, test)
        {
            var property = new PropertyFactory<TympanometryTabViewData>(OnPropertyChangedEvent);
            property.CreateProperty(TestTypePropertyName, out testTypeProperty, type);
            property.CreateProperty(MyTypePropertyName, out myTypeProperty, myType);
        }

        public TympanometryTestTypes TestType => testTypeProperty.Value;

        public Type MyType => myTypeProperty.Value;

        private static string GetPropertyName(Expression<Func<TympanometryTabViewData, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}

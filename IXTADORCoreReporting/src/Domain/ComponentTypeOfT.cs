using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;

namespace ValbeLia.IxtadorCoreReporting.Domain
{
    /// <summary>
    /// Base of the report plug-ins' component types (<c>XComponentType : ComponentType&lt;XComponentType&gt;</c>),
    /// with the one shared <see cref="Instance"/> that their components are built with. What a
    /// component type does not declare is read off the type and its assembly:
    /// the name is the type's name without "ComponentType"; the label and default header are the
    /// assembly's resource string "&lt;name&gt;Phrase", else the name; the default size is the
    /// type's static ComponentDefaultWidth/ComponentDefaultHeight or Width/Height, else 300 by 300;
    /// the category is the assembly's category with a static Instance, else one named after the
    /// assembly that sorts last; the visual factory is the type's private static
    /// <c>Func&lt;IDataProvider, FrameworkElement&gt;</c>. Components are made by the class of the
    /// type's namespace named like the type without "Type" (else the one whose name starts with
    /// the component name), through its parameterless constructor and its copy constructor taking
    /// an <see cref="IReportComponent"/>, unless the type overrides the factories.
    /// </summary>
    public abstract class ComponentType<T> : ComponentType where T : ComponentType<T>
    {
        private const double FallbackSize = 300;
        private const BindingFlags StaticFields = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Lazy<T> instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));
        private static readonly string TypeName = typeof(T).Name.Replace("ComponentType", string.Empty);

        private Func<IReportComponent> componentFactory;
        private Func<IReportComponent, IReportComponent> componentCopyFactory;

        protected ComponentType()
            : base(TypeName, FindLabel(), FindSize("ComponentDefaultHeight", "Height"), FindSize("ComponentDefaultWidth", "Width"), FindLabel(),
                FindCategory(), null, null, FindVisualFactory(), new ComponentTypeInitializer())
        {
        }

        public static T Instance => instance.Value;

        public override IReportComponent CreateReportComponent()
        {
            return (componentFactory ?? (componentFactory = CreateComponentFactory()))();
        }

        public override IReportComponent CopyReportComponent(IReportComponent reportComponent)
        {
            return (componentCopyFactory ?? (componentCopyFactory = CreateCopyFactory()))(reportComponent);
        }

        protected virtual Func<IReportComponent> CreateComponentFactory()
        {
            var componentClass = FindComponentClass();
            return () => (IReportComponent)Activator.CreateInstance(componentClass);
        }

        protected virtual Func<IReportComponent, IReportComponent> CreateCopyFactory()
        {
            var copyConstructor = FindComponentClass().GetConstructor(new[] { typeof(IReportComponent) });
            return component => (IReportComponent)copyConstructor.Invoke(new object[] { component });
        }

        private static Type FindComponentClass()
        {
            return typeof(T).Assembly.GetType(typeof(T).FullName.Substring(0, typeof(T).FullName.Length - "Type".Length))
                ?? AssemblyTypes().FirstOrDefault(t => t.Namespace == typeof(T).Namespace && t.Name.StartsWith(TypeName) && t.Name.EndsWith("Component")
                                                       && !t.IsAbstract && typeof(IReportComponent).IsAssignableFrom(t));
        }

        private static string FindLabel()
        {
            var resources = typeof(T).Assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(".Properties.Resources.resources"));
            var label = resources == null ? null
                : new ResourceManager(resources.Substring(0, resources.Length - ".resources".Length), typeof(T).Assembly).GetString(TypeName + "Phrase");
            return label ?? TypeName;
        }

        private static double FindSize(params string[] fieldNames)
        {
            var field = fieldNames.Select(n => typeof(T).GetField(n, StaticFields)).FirstOrDefault(f => f != null);
            return field == null ? FallbackSize : Convert.ToDouble(field.GetValue(null));
        }

        private static IReportComponentCategory FindCategory()
        {
            var instanceProperty = AssemblyTypes().Where(t => !t.IsAbstract && typeof(IReportComponentCategory).IsAssignableFrom(t))
                .Select(t => t.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public)).FirstOrDefault(p => p != null);
            return (IReportComponentCategory)instanceProperty?.GetValue(null) ?? new AssemblyCategory(typeof(T).Assembly);
        }

        private static Func<IDataProvider, FrameworkElement> FindVisualFactory()
        {
            var field = typeof(T).GetFields(StaticFields).FirstOrDefault(f => f.FieldType == typeof(Func<IDataProvider, FrameworkElement>));
            return (Func<IDataProvider, FrameworkElement>)field?.GetValue(null);
        }

        private static Type[] AssemblyTypes()
        {
            try
            {
                return typeof(T).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null).ToArray();
            }
        }

        private class AssemblyCategory : Category
        {
            public AssemblyCategory(Assembly assembly)
            {
                Name = assembly.GetName().Name;
                DisplayOrder = int.MaxValue;
            }
        }
    }
}

/*
 * Describes one kind of report component: its name, label, default size and header, its category,
 * a set of layout and configuration flags, and three delegates. The delegates build a new
 * component, copy an existing one, and build a WPF visual from a data provider. Subclasses pass
 * all of these to the protected constructor, and the Create and Copy methods forward to the stored
 * delegates. Instances sort by category display order first, then by label.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using System;
using System.Windows;

namespace ValbeLia.IxtadorCoreReporting.Domain
{
    public abstract class ComponentType : IReportComponentType, IComparable
    {
        private IReportComponentCategory category;
        private string name;
        private string label;
        private double defaultHeight;
        private double defaultWidth;
        private string defaultHeader;

        /// <summary>
        /// All eight flags stay false unless the constructor receives a non-null initializer, and
        /// the virtual setters let them change after construction.
        /// </summary>
        private bool requiresConfiguration;
        private bool requiresTextConfiguration;
        private bool requiresHeader;
        private bool requiresLabels;
        private bool requiresDynamicLayout;
        private bool useDynamicLayout;
        private bool requiresOverflowLayout;
        private bool useOverflowLayout;

        /// <summary>
        /// Stored by the constructor and called on each Create or Copy request, so a null delegate
        /// makes the matching method throw NullReferenceException when called.
        /// </summary>
        private Func<IReportComponent> factory;
        private Func<IReportComponent, IReportComponent> copyFactory;
        /// <summary>
        /// Protected, unlike the other two delegates, so a subclass can read or replace the visual
        /// builder after construction.
        /// </summary>
        protected Func<IDataProvider, FrameworkElement> visualFactory;

        public virtual IReportComponentCategory Category { get { return category; } set { this.category = value; } }
        public virtual double DefaultHeight { get { return defaultHeight; } set { this.defaultHeight = value; } }
        public virtual double DefaultWidth { get { return defaultWidth; } set { this.defaultWidth = value; } }
        public virtual string DefaultHeader { get { return defaultHeader; } set { this.defaultHeader = value; } }

        public virtual bool RequiresConfiguration { get { return requiresConfiguration; } set { this.requiresConfiguration = value; } }
        public virtual bool RequiresTextConfiguration { get { return requiresTextConfiguration; } set { this.requiresTextConfiguration = value; } }
        public virtual bool RequiresHeader { get { return requiresHeader; } set { this.requiresHeader = value; } }
        public virtual bool RequiresLabels { get { return requiresLabels; } set { this.requiresLabels = value; } }
        public virtual bool RequiresDynamicLayout { get { return requiresDynamicLayout; } set { this.requiresDynamicLayout = value; } }
        public virtual bool UseDynamicLayout { get { return useDynamicLayout; } set { this.useDynamicLayout = value; } }
        public virtual bool RequiresOverflowLayout { get { return requiresOverflowLayout; } set { this.requiresOverflowLayout = value; } }
        public virtual bool UseOverflowLayout { get { return useOverflowLayout; } set { this.useOverflowLayout = value; } }

        public virtual string Name { get { return name; } set { this.name = value; } }
        public virtual string Label { get { return label; } set { this.label = value; } }

        protected ComponentType(string name, string label, double defaultHeight, double defaultWidth, string defaultHeader
            , IReportComponentCategory category
            , Func<IReportComponent> factory, Func<IReportComponent, IReportComponent> copyFactory
            , Func<IDataProvider, FrameworkElement> visualFactory
            , ComponentTypeInitializer initializer)
        {
            this.name = name;
            this.label = label;

            this.defaultHeight = defaultHeight;
            this.defaultWidth = defaultWidth;
            this.defaultHeader = defaultHeader;

            this.category = category;

            this.factory = factory;
            this.copyFactory = copyFactory;
            this.visualFactory = visualFactory;
            // A null initializer is allowed and leaves every flag at its default of false.
            if (initializer != null)
            {
                requiresHeader = initializer.RequiresHeader;
                requiresTextConfiguration = initializer.RequiresTextConfiguration;
                requiresLabels = initializer.RequiresLabels;
                requiresConfiguration = initializer.RequiresConfiguration;
                requiresDynamicLayout = initializer.RequiresDynamicLayout;
                useDynamicLayout = initializer.UseDynamicLayout;
                requiresOverflowLayout = initializer.RequiresOverflowLayout;
                useOverflowLayout = initializer.UseOverflowLayout;
            }
        }

        public virtual IReportComponent CreateReportComponent()
        {
            return this.factory();
        }

        public virtual IReportComponent CopyReportComponent(IReportComponent reportComponent)
        {
            return this.copyFactory(reportComponent);
        }

        /// <summary>
        /// Each call runs the visual delegate again, so it yields whatever element that delegate
        /// builds for the given data provider.
        /// </summary>
        public virtual FrameworkElement CreateReportComponentVisual(IDataProvider dataProvider)
        {
            return this.visualFactory(dataProvider);
        }

        /// <summary>
        /// Orders types for display by Category.DisplayOrder, lower first, and within one display
        /// order by Label using string.Compare. Both categories must be non-null, because
        /// DisplayOrder is read from each.
        /// </summary>
        public int CompareTo(object obj)
        {
            IReportComponentType other = obj as IReportComponentType;
            if (null == other)
            {
                // Anything that is not an IReportComponentType, null included, compares as
                // smaller, so this instance sorts after it.
                return 1;
            }
            // Example: display orders 2 and 5 give -1, so this type sorts first. Equal orders of 3
            // with labels "Chart" and "Table" fall through to string.Compare, which returns a
            // negative value.
            if (this.Category.DisplayOrder == other.Category.DisplayOrder)
            {
                return string.Compare(this.Label, other.Label);
            }
            else if (this.category.DisplayOrder > other.Category.DisplayOrder)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
    }
}

/*
 * Discovers report component types from MEF plug-in assemblies and hands view-model creation to
 * each component. A single instance is built when the type initializes. Its constructor scans the
 * application's base directory for files matching *Components.dll and lets MEF fill the lazy
 * import list. It then creates and sorts the types into the list that ComponentTypes exposes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;


namespace ValbeLia.BrisaLor
{
    public class ComponentFactory : IComponentFactory
    {
        /// <summary>
        /// Filled by SatisfyImportsOnce; each plug-in object is only created when LoadPlugins reads
        /// its Value.
        /// </summary>
        [ImportMany(typeof(IReportComponentType))]
        private List<System.Lazy<IReportComponentType>> reportComponents = new List<Lazy<IReportComponentType>>();

        readonly List<IReportComponentType> _componentTypes = new List<IReportComponentType>();

        private ComponentFactory()
        {
            LoadPlugins();
        }

        private void LoadPlugins()
        {
            try
            {
                var container = new CompositionContainer(new DirectoryCatalog(System.AppDomain.CurrentDomain.BaseDirectory, "*Components.dll"));
                container.SatisfyImportsOnce(this);
                
                _componentTypes.AddRange(reportComponents.Select(cp => cp.Value));
                // List.Sort with the default comparer throws InvalidOperationException if the
                // types aren't comparable. That exception, like any composition or creation
                // failure, is swallowed by the catch below, so the factory is still constructed.
                _componentTypes.Sort();
            }
            catch(System.Exception)
            {
                // If the Composition fails to load and throws an exception.  Failover is that the 
                // Template Editor doesn't provide any selection of report components across all templates.
            }
        }

        private static readonly ComponentFactory _instance = new ComponentFactory();
        public static ComponentFactory Instance => _instance;

        public IEnumerable<IReportComponentType> ComponentTypes => _componentTypes;

        /// <summary>
        /// Size throws ArgumentException on a negative width or height, before the component is
        /// reached.
        /// </summary>
        public IReportComponentViewModel CreateReportComponentViewModel(IReportComponent reportComponent, bool designMode, IDataProvider dataProvider, double width, double height)
        {
            return reportComponent.CreateReportComponentViewModel(designMode, dataProvider, 
                new Size(width, height));
        }
    }
}

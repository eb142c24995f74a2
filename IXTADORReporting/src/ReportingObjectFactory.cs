/*
 * Builds the object factory handed to the reporting factory, mapping type names to creators of
 * template domain objects. On the first read of Instance, the constructor registers fifteen
 * built-in creators. It then uses MEF to collect IObjectFactory plug-ins from *Components.dll
 * assemblies in the application's base directory and adds each one to the same factory. Later
 * reads return that object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Model;

namespace ValbeLia.BrisaLor
{
    public class ReportingObjectFactory
    {
        /// <summary>
        /// Stays null until the Instance getter first runs.
        /// </summary>
        static ReportingObjectFactory instance;

        internal readonly ObjectFactory TheInstance = new ObjectFactory();

        /// <summary>
        /// Creates and Imports a Composite ReportingFactory Object from the factory itself
        /// </summary>
        [ImportMany(typeof(IObjectFactory))]
        private List<System.Lazy<IObjectFactory>> objectFactories = new List<Lazy<IObjectFactory>>();

        private ReportingObjectFactory()
        {
            // Built-ins are registered before plug-ins are merged, so they remain even if plug-in
            // loading fails. The list matches ReportBuilderObjectFactory's, except that Template,
            // UserDefinedFieldData and Patient are absent.
            TheInstance.Add("TemplateConfiguration", objectSource => new TemplateConfiguration(objectSource));
            TheInstance.Add("Option", objectSource => new Option(objectSource));
            TheInstance.Add("OrderedOption", objectSource => new OrderedOption(objectSource));
            TheInstance.Add("Page", objectSource => new Page(objectSource));
            TheInstance.Add("Page", (objectSource, initializer) => new Page(objectSource, initializer));
            TheInstance.Add("TemplateComponent", (objectSource, initializer) => new TemplateComponent(objectSource, initializer));
            TheInstance.Add("TemplateComponentConfiguration", objectSource => new TemplateComponentConfiguration(objectSource));
            TheInstance.Add("TemplateComponentConfiguration", (objectSource, initializer) => new TemplateComponentConfiguration(objectSource, initializer));
            TheInstance.Add("TemplateContainer", objectSource => new TemplateContainer(objectSource));
            TheInstance.Add("TemplateContainer", (objectSource, initializer) => new TemplateContainer(objectSource, initializer));
            TheInstance.Add("TextSettings", objectSource => new TextSettings(objectSource));
            TheInstance.Add("TextSettings", (objectSource, initializer) => new TextSettings(objectSource, initializer));
            TheInstance.Add("MarginSettings", objectSource => new MarginSettings(objectSource));
            TheInstance.Add("TestInformationConfiguration", objectSource => new TestInformationConfiguration(objectSource));
            TheInstance.Add("TestInformationOptions", objectSource => new TestInformationOptions(objectSource));

            LoadPlugins();
        }

        public static ReportingObjectFactory Instance
        {
            get
            {
                // Constructs only while instance is null; after that the stored object is
                // returned.
                instance = instance ?? new ReportingObjectFactory();
                return instance;
            }
        }

        public IObjectFactory ReportingObjects => TheInstance;


        private void LoadPlugins()
        {
            // A failure while composing or adding is swallowed, and the built-in creators and any
            // plug-in factory added before the failure stay registered.
            try
            {
                var container = new CompositionContainer(new DirectoryCatalog(System.AppDomain.CurrentDomain.BaseDirectory, "*Components.dll"));
                // Fills objectFactories; ComponentFactory scans the same directory and pattern
                // with its own container.
                container.SatisfyImportsOnce(this);

                foreach (var objectFactory in objectFactories)
                {
                    // Reading Value creates the plug-in factory, and the whole factory is passed
                    // to TheInstance's Add overload rather than registered name by name.
                    TheInstance.Add(objectFactory.Value);
                }
            }
            catch(System.Exception)
            {
                // If the Composition fails to load and throws an exception.  Failover is that the 
                // Template Editor doesn't provide any selection of report components across all templates.
            }
        }
    }
}

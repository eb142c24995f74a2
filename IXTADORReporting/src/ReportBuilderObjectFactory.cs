/*
 * Provides one process-wide object factory that maps type names to creators of reporting domain
 * objects. The nested holder class builds and fills the factory in its static constructor. The
 * runtime runs that constructor once, when Instance is first read, so every caller shares the same
 * registrations. Unlike ReportingObjectFactory, it merges in no plug-in factories, and it also
 * registers Template, UserDefinedFieldData and Patient.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;

using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Model;

using ObjectFactory = ValbeLia.IxtadorCore.Framework.ObjectFactory;
using System.ComponentModel.Composition;
using ValbeLia.IxtadorCore.Util;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.BrisaLor.Views;
        
namespace ValbeLia.BrisaLor
{
    public class ReportBuilderObjectFactory
    {
        static class SingletonHelper
        {
            internal static readonly ObjectFactory TheInstance;
            static SingletonHelper()
            {
                TheInstance = new ObjectFactory();

                // One-argument lambdas build from an object source alone, and two-argument ones
                // also take an initializer. Page, TemplateComponentConfiguration,
                // TemplateContainer and TextSettings get both forms, TemplateComponent gets only
                // the initializer form, and all the others get only the source form.
                TheInstance.Add("Template", objectSource => new Template(objectSource));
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
                TheInstance.Add("UserDefinedFieldData", objectSource => new UserDefinedFieldData(objectSource));
                TheInstance.Add("Patient", objectSource => new Patient(objectSource));
            }
        }

        /// <summary>
        /// Callers see the shared factory only through the IObjectFactory members.
        /// </summary>
        public static IObjectFactory Instance => SingletonHelper.TheInstance;
    }
}

/*
 * Backs the component list by building one TemplateComponentTypeViewModel for each type in
 * ComponentFactory.Instance. It also holds the template being edited and raises a change for
 * Template so bindings refresh. Dispose clears the list and disposes the template.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using System.Collections.ObjectModel;
using System.Linq;

namespace ValbeLia.BrisaLor.Views
{
    public class TemplateComponentsViewModel : ViewModel
    {
        private ITemplate template;
        private ObservableCollection<TemplateComponentTypeViewModel> _templateComponents;

        public TemplateComponentsViewModel()
        {
            // The collection is filled once, from a snapshot of the factory's types taken at
            // construction.
            TemplateComponents = new ObservableCollection<TemplateComponentTypeViewModel>(ComponentFactory.Instance.ComponentTypes.Select(componentType => new TemplateComponentTypeViewModel(componentType)));
        }

        public ObservableCollection<TemplateComponentTypeViewModel> TemplateComponents
        {
            get { return _templateComponents; }
            // Unlike Template, this setter raises no property change notification.
            set { _templateComponents = value; }
        }

        #region ParameterList

        #region Template

        public ITemplate Template
        {
            get { return template; }
            set
            {
                template = value;
                RaisePropertyChangedEvent("Template");
            }
        }

        #endregion // Template

        #endregion // ParameterList

        public override void Dispose()
        {
            // Call the base class's dispose method
            base.Dispose();

            // Get rid of any children
            this._templateComponents.Clear();

            ((DomainEntity)(this.template as Template))?.Dispose();
        }
    }

    /// <summary>
    /// Read-only wrapper that exposes an IReportComponentType's name, label and category name for
    /// binding. CategoryName throws if the type's Category is null.
    /// </summary>
    public class TemplateComponentTypeViewModel
    {
        private readonly IReportComponentType reportComponentType;

        public IReportComponentType ComponentType
        {
            get { return reportComponentType; }
        }

        public string CategoryName
        {
            get { return reportComponentType.Category.Name; }
        }

        public string Name
        {
            get { return reportComponentType.Name; }
        }

        public string Label
        {
            get { return reportComponentType.Label; }
        }

        public TemplateComponentTypeViewModel(IReportComponentType reportComponentType)
        {
            this.reportComponentType = reportComponentType;
        }
    }
}

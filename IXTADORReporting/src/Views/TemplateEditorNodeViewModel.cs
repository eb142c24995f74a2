/*
 * Diagram node view model that wraps one TemplateComponentViewModel. Its geometry and display
 * properties read and write through to that component and raise change notifications for the
 * diagram. Property changes reported by the holder are re-raised from the node. Three commands
 * toggle the border, rotate by 90 degrees and open the component's properties in the template
 * editor window. The parameterless constructor leaves the holder and commands null, so most
 * members then throw.
 */
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using System;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace ValbeLia.BrisaLor.Views
{
    /// <summary>
    /// This class represents the viewmodel for the nodes that are added 
    /// to the Diagram.
    /// Use this viewmodel to manage in domain objects that need to be added to the NodeCommon elements on 
    /// the Diagram
    /// </summary>
    public class TemplateEditorNodeViewModel : NodeViewModelBase
    {
        /// <summary>
        /// Type used in resource file for Visual Studio designer
        /// </summary>
        private static readonly Type ClassType = typeof(TemplateEditorNodeViewModel);

        /// <summary>
        /// The wrapped template component
        /// </summary>
        private readonly PrincipalHolder<TemplateComponentViewModel> templateComponentViewModelHolder;

        /// <summary>
        /// Initializes a new instance of the TemplateEditorNodeViewModel class.
        /// For use by visual studio designer only.
        /// </summary>
        public TemplateEditorNodeViewModel() { }

        /// <summary>
        /// Initializes a new instance of the TemplateEditorNodeViewModel class.
        /// </summary>
        public TemplateEditorNodeViewModel(TemplateComponentViewModel templateComponentViewModel)
        {
            // The holder exposes the component as Principal and reports its property changes
            // through PrincipalsPropertiesChanged, which is subscribed next and unsubscribed in
            // Dispose.
            templateComponentViewModelHolder = new PrincipalHolder<TemplateComponentViewModel>(templateComponentViewModel);
            templateComponentViewModelHolder.PrincipalsPropertiesChanged += OnTemplateComponentPrinciplePropertyChanged;

            // The commands exist only on nodes built by this constructor, and each CanExecute
            // always returns true.
            this.PropertiesDelegateCommand = new DelegateCommand(this.PropertiesDelegateExecuted, this.PropertiesDelegateCanExecute);
            this.RotateDelegateCommand = new DelegateCommand(this.RotateDelegateExecuted, this.RotateDelegateCanExecute);
            this.ToggleBorderDelegateCommand = new DelegateCommand(this.ToggleBorderDelegateExecuted, this.ToggleBorderDelegateCanExecute);
        }

        /// <summary>
        /// TemplateEditorRadDiagram sets this to true for each selected node just before the base
        /// delete runs; nothing in this class resets it.
        /// </summary>
        public bool IsDeleting { get; set; }

        /// <summary>
        /// Gets or sets the PropertiesDelegateCommand.
        /// </summary>
        public DelegateCommand PropertiesDelegateCommand { get; set; }

        /// <summary>
        /// Gets or sets the RotateDelegateCommand.
        /// </summary>
        public DelegateCommand RotateDelegateCommand { get; set; }

        /// <summary>
        /// Gets or sets the ToggleBorderDelegateCommand.
        /// </summary>
        public DelegateCommand ToggleBorderDelegateCommand { get; set; }

        public TemplateComponentViewModel TemplateComponentViewModel
        {
            get { return this.templateComponentViewModelHolder.Principal; }
        }

        public ValbeLia.IxtadorCore.Interfaces.IReportComponentViewModel ReportComponent
        {
            get { return this.TemplateComponentViewModel.ReportComponent; }
        }

        public TemplateComponentConfiguration Configuration
        {
            // Reaches through the holder's principal to its TemplateComponent, so this throws if
            // either is null.
            get { return this.templateComponentViewModelHolder.Principal.TemplateComponent.Configuration; }
        }

        public string Header
        {
            get { return this.TemplateComponentViewModel.Header; }
        }

        public bool DisplayHeader
        {
            get { return this.TemplateComponentViewModel.DisplayHeader; }
        }

        /// <summary>
        /// Each setter writes to the wrapped component first and then raises the notification under
        /// the node's own property name.
        /// </summary>
        public System.Windows.Point Position
        {
            get { return this.TemplateComponentViewModel.Position; }
            set
            {
                this.TemplateComponentViewModel.Position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        public double Width
        {
            get { return this.TemplateComponentViewModel.Width; }
            set
            {
                this.TemplateComponentViewModel.Width = value;
                OnPropertyChanged(nameof(Width));
            }
        }

        public double Height
        {
            get { return this.TemplateComponentViewModel.Height; }
            set
            {
                this.TemplateComponentViewModel.Height = value;
                OnPropertyChanged(nameof(Height));
            }
        }

        public double RotationAngle
        {
            get { return this.TemplateComponentViewModel.RotationAngle; }
            set
            {
                this.TemplateComponentViewModel.RotationAngle = value;
                OnPropertyChanged(nameof(RotationAngle));
            }
        }

        public double ZIndex
        {
            get { return this.TemplateComponentViewModel.ZIndex; }
            set
            {
                this.TemplateComponentViewModel.ZIndex = value;
                OnPropertyChanged(nameof(ZIndex));
            }
        }

        public bool DisplayBorder
        {
            get { return this.TemplateComponentViewModel.DisplayBorder; }
            set
            {
                this.TemplateComponentViewModel.DisplayBorder = value;
                OnPropertyChanged(nameof(DisplayBorder));
            }
        }

        public bool RequiresHeader
        {
            get { return this.TemplateComponentViewModel.RequiresHeader; }
        }

        public bool CanResize
        {
            get { return this.templateComponentViewModelHolder.Principal.CanResize; }
        }

        public object Serialize()
        {
            return this.templateComponentViewModelHolder.Principal.Serialize();
        }

        public static TemplateEditorNodeViewModel Deserialize(object serializedObject)
        {
            return new TemplateEditorNodeViewModel();
        }

        #region delegate code

        private bool ToggleBorderDelegateCanExecute(object obj)
        {
            return true;
        }
        private void ToggleBorderDelegateExecuted(object obj)
        {
            // Goes through the property so the new value is both stored on the component and
            // notified.
            this.DisplayBorder = !this.DisplayBorder;
        }

        private bool RotateDelegateCanExecute(object obj)
        {
            return true;
        }
        private void RotateDelegateExecuted(object obj)
        {
            // Adds 90 with no wrap-around, e.g. four presses starting from 0 leave 360, and a
            // press at 270 gives 360 rather than 0.
            this.RotationAngle = this.RotationAngle + 90;
        }

        private bool PropertiesDelegateCanExecute(object obj)
        {
            return true;
        }
        /// <summary>
        /// Searches all open application windows for a TemplateEditorWindow. If several exist, the
        /// last one enumerated is used; if none exists, null is passed to ShowProperties.
        /// </summary>
        private void PropertiesDelegateExecuted(object obj)
        {
            TemplateEditorWindow templateEditorWindow = null;

            foreach (var window in System.Windows.Application.Current.Windows)
            {
                if (window.GetType() == typeof(TemplateEditorWindow))
                {
                    templateEditorWindow = (TemplateEditorWindow)window;
                }
            }

            Services.PropertiesService.ShowProperties(this.TemplateComponentViewModel.TemplateComponent, templateEditorWindow);
        }
        #endregion

        /// <summary>
        /// Re-raises each change reported by the holder under the same property name. Bindings to
        /// node properties that share a name with the component's properties therefore refresh when
        /// the component changes.
        /// </summary>
        private void OnTemplateComponentPrinciplePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            this.OnPropertyChanged(args.PropertyName);
        }

        /// <summary>
        /// Change tracking is delegated entirely to the wrapped component, both here and in
        /// ResetIsChanged.
        /// </summary>
        public Boolean IsChanged()
        {
            return this.TemplateComponentViewModel.IsChanged();
        }

        public void ResetIsChanged()
        {
            this.TemplateComponentViewModel.ResetIsChanged();
        }

        #region IDisposable
        /// <summary>
        /// The null check covers nodes built by the parameterless constructor. The handler is
        /// removed before the holder is disposed, so the node receives no further notifications.
        /// </summary>
        public void Dispose()
        {
            if (this.templateComponentViewModelHolder != null)
            {
                this.templateComponentViewModelHolder.PrincipalsPropertiesChanged -= OnTemplateComponentPrinciplePropertyChanged;
                this.templateComponentViewModelHolder.Dispose();
            }
        }
        #endregion
    }
}

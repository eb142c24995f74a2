/*
 * Wraps one TemplateComponent for the report designer and exposes its position, size, rotation,
 * z-order, border and header settings as bindable properties. The constructor first builds the
 * inner report component view model at the component's stored size. It then wraps the component
 * and its configuration in two PrincipalHolders. Two PropertyFactory instances create one
 * PrincipalProperty per member, with OnPropertyChangedEvent as the callback. Setters write through
 * those properties to the model. Change tracking, locking, ending design mode and disposal are
 * passed on to the model, its configuration or the inner view model.
 */
using System;
using System.Windows;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class TemplateComponentViewModel : ViewModel, IEndDesignMode
    {
        /// <summary>
        /// Holds the wrapped model, and every layout property below reads and writes through it.
        /// IsChanged, ResetIsChanged, RequiresHeader and CanResize reach the model through its
        /// Principal.
        /// </summary>
        private readonly PrincipalHolder<TemplateComponent> templateComponentHolder;
        private readonly PrincipalProperty<TemplateComponent, IReportComponent> reportComponentProperty;
        private readonly PrincipalProperty<TemplateComponent, Point> positionProperty;
        private readonly PrincipalProperty<TemplateComponent, double> widthProperty;
        private readonly PrincipalProperty<TemplateComponent, double> heightProperty;
        private readonly PrincipalProperty<TemplateComponent, double> rotationAngleProperty;
        private readonly PrincipalProperty<TemplateComponent, double> zIndexProperty;
        private readonly PrincipalProperty<TemplateComponent, bool> displayBorderProperty;

        /// <summary>
        /// A separate holder for the component's Configuration, so header text and header
        /// visibility are held apart from the layout members.
        /// </summary>
        private readonly PrincipalHolder<TemplateComponentConfiguration> templateConfigurationHolder;
        private readonly PrincipalProperty<TemplateComponentConfiguration, string> templateHeaderProperty;
        private readonly PrincipalProperty<TemplateComponentConfiguration, bool> displayTemplateHeaderProperty;

        /// <summary>
        /// Created once in the constructor from the model's report component, with its initial size
        /// taken from Width and Height at that moment.
        /// </summary>
        private readonly IReportComponentViewModel reportComponentVm;

        private readonly IReportComponent reportComponent;
        /// <summary>
        /// Kept as fields so Dispose can release the factories after releasing their holders.
        /// </summary>
        private PropertyFactory<TemplateComponentViewModel, TemplateComponent> templateComponenPropertyFactory;
        private PropertyFactory<TemplateComponentViewModel, TemplateComponentConfiguration> configPropertyFactory;

        public TemplateComponentViewModel(TemplateComponent templateComponent, bool designMode, IDataProvider dataProvider)
        {
            // Built from the model's own ReportComponent, with the stored Width and Height as its
            // Size; for example, a 200 by 100 component yields new Size(200, 100).
            this.reportComponentVm = templateComponent.ReportComponent.CreateReportComponentViewModel(designMode, dataProvider, new Size(templateComponent.Width, templateComponent.Height));
            this.reportComponent = templateComponent.ReportComponent;

            this.templateComponentHolder = new PrincipalHolder<TemplateComponent>(templateComponent);
            // Routes the holder's PrincipalsPropertiesChanged to OnPropertyChangedEvent. Dispose
            // detaches it before disposing the holder.
            this.templateComponentHolder.PrincipalsPropertiesChanged += this.OnPropertyChangedEvent;
            this.templateComponenPropertyFactory = new PropertyFactory<TemplateComponentViewModel, TemplateComponent>(templateComponentHolder, OnPropertyChangedEvent);
            // Each CreateProperty pairs a member of the TemplateComponent (first lambda) with the
            // matching member of this view model (second lambda). It hands back the
            // PrincipalProperty through the out field, which the getters and setters below use.
            this.templateComponenPropertyFactory.CreateProperty<IReportComponent>(p => p.ReportComponent, m => m.ReportComponent, out reportComponentProperty);
            this.templateComponenPropertyFactory.CreateProperty<Point>(p => p.Position, m => m.Position, out this.positionProperty);
            this.templateComponenPropertyFactory.CreateProperty<double>(p => p.Width, m => m.Width, out this.widthProperty);
            this.templateComponenPropertyFactory.CreateProperty<double>(p => p.Height, m => m.Height, out this.heightProperty);
            this.templateComponenPropertyFactory.CreateProperty<double>(p => p.RotationAngle, m => m.RotationAngle, out this.rotationAngleProperty);
            this.templateComponenPropertyFactory.CreateProperty<double>(p => p.ZIndex, m => m.ZIndex, out this.zIndexProperty);
            this.templateComponenPropertyFactory.CreateProperty<bool>(p => p.DisplayBorder, m => m.DisplayBorder, out this.displayBorderProperty);

            // Built from templateComponent.Configuration as it is at construction.
            this.templateConfigurationHolder = new PrincipalHolder<TemplateComponentConfiguration>(templateComponent.Configuration);
            // Dispose detaches this PropertyChanged subscription along with the one above.
            this.templateComponentHolder.PropertyChanged += this.OnPropertyChangedEvent;
            this.configPropertyFactory = new PropertyFactory<TemplateComponentViewModel, TemplateComponentConfiguration>(templateConfigurationHolder, OnPropertyChangedEvent);
            // Header is exposed read-only below, while DisplayHeader can also be set.
            this.configPropertyFactory.CreateProperty<string>(p => p.Header, m => m.Header, out templateHeaderProperty);
            this.configPropertyFactory.CreateProperty<bool>(p => p.DisplayHeader, m => m.DisplayHeader, out displayTemplateHeaderProperty);
        }

        public IReportComponentViewModel ReportComponent
        {
            get
            {
                return this.reportComponentVm;
            }
        }

        /// <summary>
        /// Returns the configuration straight from the model rather than through the configuration
        /// holder.
        /// </summary>
        public IReportComponentConfiguration Configuration
        {
            get
            {
                return this.TemplateComponent.Configuration;
            }
        }

        public TemplateComponent TemplateComponent
        {
            get
            {
                return this.templateComponentHolder.Principal;
            }
        }

        /// <summary>
        /// Read-only here; the value comes from the configuration's Header through
        /// templateHeaderProperty.
        /// </summary>
        public string Header
        {
            get
            {
                return templateHeaderProperty.Value;
            }
        }

        public bool DisplayHeader
        {
            get
            {
                return displayTemplateHeaderProperty.Value;
            }

            set
            {
                displayTemplateHeaderProperty.Value = value;
            }
        }

        /// <summary>
        /// Each layout setter assigns PrincipalProperty.Value, which writes to the held
        /// TemplateComponent, and each getter reads the same property.
        /// </summary>
        public Point Position
        {
            get
            {
                return this.positionProperty.Value;
            }

            set
            {
                this.positionProperty.Value = value;
            }
        }

        public double Width
        {
            get
            {
                return this.widthProperty.Value;
            }

            set
            {
                this.widthProperty.Value = value;
            }
        }

        public double Height
        {
            get
            {
                return this.heightProperty.Value;
            }

            set
            {
                this.heightProperty.Value = value;
            }
        }

        public double RotationAngle
        {
            get
            {
                return this.rotationAngleProperty.Value;
            }

            set
            {
                this.rotationAngleProperty.Value = value;
            }
        }

        public double ZIndex
        {
            get
            {
                return this.zIndexProperty.Value;
            }

            set
            {
                this.zIndexProperty.Value = value;
            }
        }

        public bool DisplayBorder
        {
            get
            {
                return this.displayBorderProperty.Value;
            }

            set
            {
                this.displayBorderProperty.Value = value;
            }
        }

        /// <summary>
        /// Read straight from the model, because no PrincipalProperty is created for RequiresHeader
        /// or CanResize.
        /// </summary>
        public bool RequiresHeader
        {
            get
            {
                return this.templateComponentHolder.Principal.RequiresHeader;
            }
        }

        public bool CanResize
        {
            get
            {
                return this.templateComponentHolder.Principal.CanResize;
            }
        }

        public object Serialize()
        {
            return this.TemplateComponent.Serialize();
        }

        /// <summary>
        /// Only a report component view model that implements ILockableReportComponentViewModel is
        /// locked; for any other, the call does nothing.
        /// </summary>
        public void Lock()
        {
            (this.ReportComponent as ILockableReportComponentViewModel)?.Lock();
        }

        /// <summary>
        /// Each call asks the model's report component for a configuration view model, and nothing
        /// is cached here.
        /// </summary>
        public IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            return this.TemplateComponent.ReportComponent.CreateReportComponentConfigurationViewModel();
        }

        /// <summary>
        /// True when either the component or its configuration reports a change; ResetIsChanged
        /// clears both in the same order.
        /// </summary>
        public bool IsChanged()
        {
            return this.templateComponentHolder.Principal.IsChanged() ||
                   this.templateComponentHolder.Principal.Configuration.IsChanged();
        }

        public void ResetIsChanged()
        {
            this.templateComponentHolder.Principal.ResetIsChanged();
            this.templateComponentHolder.Principal.Configuration.ResetIsChanged();
        }
        
        /// <summary>
        /// Passed on only when the inner view model implements IEndDesignMode; otherwise nothing
        /// happens.
        /// </summary>
        public void EndDesignMode()
        {
            (reportComponentVm as IEndDesignMode)?.EndDesignMode();
        }

        /// <summary>
        /// Detaches both handlers, disposes the component holder and its factory, then the
        /// configuration holder and its factory, then the inner view model if it is IDisposable.
        /// base.Dispose is called last.
        /// </summary>
        public override void Dispose()
        {
            this.templateComponentHolder.PrincipalsPropertiesChanged -= this.OnPropertyChangedEvent;
            this.templateComponentHolder.PropertyChanged -= this.OnPropertyChangedEvent;
            this.templateComponentHolder.Dispose();
            this.templateComponenPropertyFactory.Dispose();

            this.templateConfigurationHolder.Dispose();
            this.configPropertyFactory.Dispose();
            (reportComponentVm as IDisposable)?.Dispose();
            base.Dispose();
        }
    }
}

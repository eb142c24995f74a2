/*
 * Abstract base for report component view models. It holds the component configuration in a
 * PrincipalHolder, a task list exposed only as IEnumerable, and a design-mode flag that
 * EndDesignMode clears. IsChanged returns false and OnResizeEnded does nothing unless a subclass
 * overrides them.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    /// <inheritdoc cref="IReportComponentViewModel"/>
    public abstract class ReportComponentViewModel : ViewModel, IReportComponentViewModel
    {
        protected readonly PrincipalHolder<IReportComponentConfiguration> reportComponentConfigurationHolder;
        protected readonly List<IReportComponentTask> tasks;
        protected bool designMode;
        protected IComponentConfiguration componentConfiguration;

        /// <summary>
        /// Chains to the other constructor with a null configuration, so ComponentConfiguration
        /// starts out null.
        /// </summary>
        protected ReportComponentViewModel() : this(null)
        {
        }

        protected ReportComponentViewModel(IReportComponentConfiguration componentConfiguration)
        {
            reportComponentConfigurationHolder = new PrincipalHolder<IReportComponentConfiguration>(componentConfiguration);
            tasks = new List<IReportComponentTask>();
        }

        public IReportComponentConfiguration ComponentConfiguration { get { return reportComponentConfigurationHolder.Principal; } }

        public IEnumerable<IReportComponentTask> Tasks { get { return tasks; } }

        public virtual bool IsChanged()
        {
            return false;
        }

        public virtual void EndDesignMode()
        {
            designMode = false;
        }

        /// <summary>
        /// Disposes the base first, then the configuration holder, and finally empties the task
        /// list.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            reportComponentConfigurationHolder.Dispose();
            tasks.Clear();
        }

        public virtual void OnResizeEnded(System.Windows.Size newSize)
        {
        }
    }
}

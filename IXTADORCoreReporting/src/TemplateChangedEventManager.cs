/*
 * Relays the template manager's add, delete and change events through WPF's weak event pattern, so
 * listeners are not kept alive by the manager. AddListener and RemoveListener register against the
 * stored manager as the source. The WeakEventManager base calls StartListening when that source
 * gets its first listener and StopListening after its last one is removed. Each of the three
 * handlers passes its sender and arguments unchanged to DeliverEvent.
 */
using System.Windows;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorCoreReporting
{
    public class TemplateChangedEventManager : WeakEventManager
    {
        private readonly TemplateManager templateManager;

        public TemplateChangedEventManager(ITemplateManager templateManager)
        {
            // The as-cast leaves this field null for any ITemplateManager that is not a
            // TemplateManager, and every method below dereferences it.
            this.templateManager = templateManager as TemplateManager;
        }

        /// <summary>
        /// The source argument is not used; the three events are always hooked on the stored
        /// manager.
        /// </summary>
        protected override void StartListening(object source)
        {
            templateManager.TemplateAdded += TemplateManagerOnTemplateAdded;
            templateManager.TemplateDeleted += TemplateManagerOnTemplateDeleted;
            templateManager.TemplateChanged += TemplateManagerOnTemplateChanged;
        }

        protected override void StopListening(object source)
        {
            templateManager.TemplateAdded -= TemplateManagerOnTemplateAdded;
            templateManager.TemplateDeleted -= TemplateManagerOnTemplateDeleted;
            templateManager.TemplateChanged -= TemplateManagerOnTemplateChanged;
        }

        private void TemplateManagerOnTemplateAdded(object sender, TemplateEventArgs e)
        {
            DeliverEvent(sender, e);
        }

        private void TemplateManagerOnTemplateDeleted(object sender, TemplateEventArgs e)
        {
            DeliverEvent(sender, e);
        }

        private void TemplateManagerOnTemplateChanged(object sender, TemplateEventArgs e)
        {
            DeliverEvent(sender, e);
        }

        /// <summary>
        /// All three events reach the listener under this one manager type, so a listener must look
        /// at the TemplateEventArgs to tell them apart.
        /// </summary>
        public void AddListener(IWeakEventListener eventListener)
        {
            ProtectedAddListener(templateManager, eventListener);
        }

        public void RemoveListener(IWeakEventListener eventListener)
        {
            ProtectedRemoveListener(templateManager, eventListener);
        }
    }
}

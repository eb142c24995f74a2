/*
 * Adds the tasks of a report component to a RadContextMenu as menu items after a separator, and
 * removes them again when the component changes. The behavior records each item it adds, so a
 * later run removes just those items and leaves the menu's own items in place. The menu is filled
 * when the behavior is attached and again whenever the component property changes.
 */
using System.Windows;
using ValbeLia.IxtadorCore.Interfaces;
using DelegateCommand = ValbeLia.IxtadorCore.Framework.Command.DelegateCommand;
using System.Linq;
using System.Collections.Generic;
using Telerik.Windows.Controls;

using System.Windows.Interactivity;


namespace ValbeLia.BrisaLor.AttachedProperties
{
    public class ReportComponentContextMenuBehavior : Behavior<RadContextMenu>
    {
        public IReportComponentViewModel ReportComponent
        {
            get => (IReportComponentViewModel)GetValue(ReportComponentProperty);
            set => SetValue(ReportComponentProperty, value);
        }
        /// <summary>
        /// Setting the component again runs Update again, which replaces the items added for
        /// the previous component.
        /// </summary>
        public static readonly DependencyProperty ReportComponentProperty =
           DependencyProperty.RegisterAttached("ReportComponent", typeof(IReportComponentViewModel), typeof(ReportComponentContextMenuBehavior), new PropertyMetadata(null, (OnReportComponentChanged)));

        private static void OnReportComponentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ReportComponentContextMenuBehavior behavior)
            {
                // Before attachment AssociatedObject is null, so Update returns here and
                // OnAttached fills the menu later.
                behavior.Update(behavior.AssociatedObject, behavior.ReportComponent);
            }
        }

        /// <summary>
        /// Holds the items this behavior put into the menu; the next Update removes them by
        /// reference.
        /// </summary>
        private readonly List<object> _addedItems = new List<object>();

        protected override void OnAttached()
        {
            base.OnAttached();
            Update(AssociatedObject, ReportComponent);
        }

        private void Update(RadContextMenu contextMenu, IReportComponentViewModel reportComponent)
        {
            if (contextMenu == null)
                return;

            foreach (var item in _addedItems)
            {
                contextMenu.Items.Remove(item);
            }
            _addedItems.Clear();

            if (reportComponent == null)
                return;

            // The separator is added only when there is at least one task, so a component with no
            // tasks adds nothing to the menu.
            if (reportComponent.Tasks.Any())
            {
                var separator = new RadMenuSeparatorItem();
                contextMenu.Items.Add(separator);
                _addedItems.Add(separator);
            }

            // New items go after any items already in the menu, and each one runs its task's
            // delegate when clicked.
            foreach (var task in reportComponent.Tasks)
            {
                var menuItem = new RadMenuItem()
                {
                    Header = task.Label,
                    Command = new DelegateCommand(task.Task)
                };
                contextMenu.Items.Add(menuItem);
                _addedItems.Add(menuItem);
            }
        }
    }
}

/*
 * Lets markup give any element a RadDiagram and up to three diagram commands as attached
 * properties, and connects those commands to that diagram. The change callbacks of all four
 * properties lead to Update, which reads every value back from the same element. Because Update
 * runs again on each change, the properties can be set in any order. A command set before the
 * diagram is attached once the diagram arrives, and a diagram set later reaches the commands set
 * earlier.
 */
using System.Windows;
using ValbeLia.BrisaLor.Commands;
using Telerik.Windows.Controls;

namespace ValbeLia.BrisaLor.AttachedProperties
{
    /// <summary>
    /// Provides some attached properties for the RadDiagram related to Commands.
    /// </summary>
    public static class RadDiagramAttachedProperties
    {
        /// <summary>
        /// This is the diagram the commands act on. Setting it calls Attach again on each command
        /// already set on the element.
        /// </summary>
        public static readonly DependencyProperty RadDiagramProperty =
            DependencyProperty.RegisterAttached("RadDiagram", typeof(RadDiagram), typeof(RadDiagramAttachedProperties), new PropertyMetadata(null, (OnRadDiagramChanged)));

        public static RadDiagram GetRadDiagram(DependencyObject obj)
        {
            return (RadDiagram)obj.GetValue(RadDiagramProperty);
        }

        public static void SetRadDiagram(DependencyObject obj, RadDiagram value)
        {
            obj.SetValue(RadDiagramProperty, value);
        }

        #region Property RadDiagram.MakeSameSizeCommand

        public static readonly DependencyProperty MakeSameSizeCommandProperty =
            DependencyProperty.RegisterAttached("MakeSameSizeCommand", typeof(MakeSameSizeCommand), typeof(RadDiagramAttachedProperties), new PropertyMetadata(null, (OnMakeSameSizeCommandChanged)));

        public static MakeSameSizeCommand GetMakeSameSizeCommand(DependencyObject obj)
        {
            return (MakeSameSizeCommand)obj.GetValue(MakeSameSizeCommandProperty);
        }

        public static void SetMakeSameSizeCommand(DependencyObject obj, MakeSameSizeCommand value)
        {
            obj.SetValue(MakeSameSizeCommandProperty, value);
        }

        #endregion

        #region Property RadDiagram.AlignCommand

        public static readonly DependencyProperty AlignCommandProperty =
            DependencyProperty.RegisterAttached("AlignCommand", typeof(AlignCommand), typeof(RadDiagramAttachedProperties), new PropertyMetadata(null, (OnAlignCommandChanged)));

        public static AlignCommand GetAlignCommand(DependencyObject obj)
        {
            return (AlignCommand)obj.GetValue(AlignCommandProperty);
        }

        public static void SetAlignCommand(DependencyObject obj, AlignCommand value)
        {
            obj.SetValue(AlignCommandProperty, value);
        }

        #endregion

        #region Property RadDiagram.ChangeZOrderCommand

        public static readonly DependencyProperty ChangeZOrderCommandProperty =
            DependencyProperty.RegisterAttached("ChangeZOrderCommand", typeof(ChangeZOrderCommand), typeof(RadDiagramAttachedProperties), new PropertyMetadata(null, OnChangeZOrderCommandChanged));

        public static ChangeZOrderCommand GetChangeZOrderCommand(DependencyObject obj)
        {
            return (ChangeZOrderCommand)obj.GetValue(ChangeZOrderCommandProperty);
        }

        public static void SetChangeZOrderCommand(DependencyObject obj, ChangeZOrderCommand value)
        {
            obj.SetValue(ChangeZOrderCommandProperty, value);
        }

        #endregion

        private static void OnChangeZOrderCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Update(d, e);
        }

        private static void OnAlignCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Update(d, e);
        }

        private static void OnMakeSameSizeCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Update(d, e);
        }

        private static void OnRadDiagramChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Update(d, e);
        }

        /// <summary>
        /// Runs after any of the four properties changes on d. It ignores which one changed and
        /// reads the current values from d. With no diagram it does nothing. Otherwise each command
        /// that is set gets Attach with the diagram, and this happens again on every later change,
        /// even a change to a different command.
        /// </summary>
        private static void Update(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDiagram diagram = GetRadDiagram(d);
            if (diagram == null)
                return;

            // A null command is skipped, so any subset of the three commands can be used.
            GetAlignCommand(d)?.Attach(diagram);
            GetMakeSameSizeCommand(d)?.Attach(diagram);
            GetChangeZOrderCommand(d)?.Attach(diagram);
        }
    }
}

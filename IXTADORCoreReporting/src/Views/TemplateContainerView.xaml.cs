using System.Windows;
using System.Windows.Controls;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    /// <summary>
    /// A header or footer (<see cref="TemplateComponentContainerViewModel"/>) at its own size. Its
    /// components hold page positions, so they are drawn moved back by the container's position.
    /// </summary>
    public partial class TemplateContainerView : UserControl
    {
        public TemplateContainerView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var position = (e.NewValue as TemplateComponentContainerViewModel)?.Position ?? new Point();
            Offset.X = -position.X;
            Offset.Y = -position.Y;
        }
    }
}

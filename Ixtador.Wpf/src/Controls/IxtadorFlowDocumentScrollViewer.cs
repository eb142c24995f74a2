/*
 * Exposes the ScrollViewer inside the viewer's template by walking down the visual tree and
 * keeping the first one found.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixtador.Wpf.Controls
{
    public class IxtadorFlowDocumentScrollViewer : FlowDocumentScrollViewer
    {
        private ScrollViewer scrollViewer;

        public ScrollViewer ScrollViewer
        {
            // The walk only follows child index 0 at each level. Before the template is applied it
            // returns null without caching, so a later call tries again. Once found, the result is
            // kept even if the template changes.
            get
            {
                if (scrollViewer == null)
                {
                    DependencyObject obj = this;
                    do
                    {
                        if (VisualTreeHelper.GetChildrenCount(obj) > 0)
                        {
                            obj = VisualTreeHelper.GetChild((Visual)obj, 0);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    while (!(obj is ScrollViewer));
                    scrollViewer = obj as ScrollViewer;
                }
                return scrollViewer;
            }
        }
    }
}

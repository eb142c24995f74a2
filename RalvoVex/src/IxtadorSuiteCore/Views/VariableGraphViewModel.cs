/*
 * Holds one graph's size and design-mode flag and notifies bindings when they are set; ResizeItems
 * in the list view model writes both size values for every graph it lays out.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views
{
    public class VariableGraphViewModel : ViewModel
    {
        double height;
        public double GraphHeight
        {
            get { return height; }
            // Notifies on every set, even when the value is unchanged.
            set
            {
                height = value;
                RaisePropertyChangedEvent("GraphHeight");
            }
        }

        double width;
        public double GraphWidth
        {
            get { return width; }
            set
            {
                width = value;
                RaisePropertyChangedEvent("GraphWidth");
            }
        }

        bool isDesignMode;
        public bool IsDesignMode
        {
            get { return isDesignMode; }
            set
            {
                isDesignMode = value;
                RaisePropertyChangedEvent("IsDesignMode");
            }
        }   
    }
}

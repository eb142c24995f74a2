using System.Windows.Controls;

namespace Ixtador.Wpf.Controls
{
    /// <summary>
    /// A combo box whose text the user may type as well as pick from its list.
    /// </summary>
    public class IxtadorEditableComboBox : ComboBox
    {
        public IxtadorEditableComboBox()
        {
            IsEditable = true;
        }
    }
}

/*
 * Pairs a settable ViewModel with a get-only observable collection of TreeNodeViewNodeModel items.
 */
using System.Collections.ObjectModel;

namespace Ixtador.Wpf.Model
{
    public interface ITreeViewNodeModel
    {
        ViewModelBase ViewModel { get; set; }

        ObservableCollection<TreeNodeViewNodeModel> ViewModels { get;  }


    }

}

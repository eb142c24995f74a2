/*
 * A tree node that carries a ViewModelBase as its payload, keeps child nodes in an observable
 * collection, and posts change notifications for its selection and expansion flags.
 */
namespace Ixtador.Wpf.Model
{
    using System.Collections.ObjectModel;

    public class TreeNodeViewNodeModel : ViewModelBase, ITreeViewNodeModel
    {
        /// <summary>
        /// The reference is readonly, so children are added to and removed from this one collection
        /// and bindings to ViewModels stay attached.
        /// </summary>
        private readonly ObservableCollection<TreeNodeViewNodeModel> treeViewModels = new ObservableCollection<TreeNodeViewNodeModel>();

        public TreeNodeViewNodeModel(ViewModelBase viewModel)
        {
            ViewModel = viewModel;
        }

        /// <summary>
        /// A node built this way is its own payload, so ViewModel starts non-null.
        /// </summary>
        public TreeNodeViewNodeModel()
        {
            ViewModel = this;
        }

        public ViewModelBase ViewModel { get; set; }

        public ObservableCollection<TreeNodeViewNodeModel> ViewModels => treeViewModels;

        private bool isSelectedProperty;
        public bool IsSelected
        {
            get
            {
                return isSelectedProperty;
            }

            set
            {
                // The notification is posted on every assignment, with no check that the value
                // changed.
                isSelectedProperty = value;
                PostPropertyChanged(IsSelectedPropertyName);
            }
        }

        private bool isExpandedProperty;
        public bool IsExpanded
        {
            get
            {
                return isExpandedProperty;
            }

            set
            {
                isExpandedProperty = value;
                PostPropertyChanged(IsExpandedPropertyName);
            }
        }
        /// <summary>
        /// The names are resolved from selectors, so they follow the properties if those are
        /// renamed.
        /// </summary>
        public static readonly string IsSelectedPropertyName = PropertyName.GetPropertyName<TreeNodeViewNodeModel>(x => x.IsSelected);
        public static readonly string IsExpandedPropertyName = PropertyName.GetPropertyName<TreeNodeViewNodeModel>(x => x.IsExpanded);
    }
}

using System.ComponentModel;

namespace Ixtador.Wpf.Model
{
    /// <summary>
    /// Base of the XML-serializable models: raises PropertyChanged for a property name.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

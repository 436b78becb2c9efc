using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MVVM
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for the bound screens.
    /// </summary>
    public class Base_VM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace OBVATO.Utilities
{
    /// <summary>
    /// Base class of the models and views bound to the screens: raises PropertyChanged for the
    /// property named by its setter.
    /// </summary>
    public class JCBaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given property; with no name, for the calling member.
        /// A null name tells the bindings that every property changed.
        /// </summary>
        public virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

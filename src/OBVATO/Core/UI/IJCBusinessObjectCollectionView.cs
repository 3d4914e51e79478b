/*
 * Collection view contract exposing a command that removes an item.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
    public interface IJCBusinessObjectCollectionView : INotifyPropertyChanged
    {
        ICommand RemoveItemCommand { get; }
    }
}

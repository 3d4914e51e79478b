/*
 * Contract for a model that holds business object data and its view element. It can create new
 * data and exposes save and cancel commands.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.UI
{
    public interface IJCBusinessObjectModel : INotifyPropertyChanged
    {
        BusinessObject BusinessObjectData { get; set; }
        FrameworkElement ControlView { get; set; }

        void CreateNewData();

        ICommand SaveCommand { get; }
        ICommand CancelCommand { get; }
    }
}

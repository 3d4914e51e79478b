/*
 * Listener that reacts to menu selection and says whether it should close.
 */
namespace OBVATO.Core.UI
{
    public interface IMenuModelListener
    {
        bool CloseOnSelectedMenuHasChanged();
        void OnSelectedMenu();
    }
}

using OBVATO.Core.UI;

namespace OBVATO.Licensing.UI
{
    /// <summary>
    /// The frameless window of the login, change-password and create-login dialogs.
    /// </summary>
    public class JCLoginWindow : JCBorderlessWindow
    {
    }
}

using System.Windows;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// A JCWindow that attaches itself to an owner so it is shown over another window.
    /// </summary>
    public class JCOverlay : JCWindow
    {
        #region Constructors and destructor

        /// <summary>
        /// Constructs an instance of JCOverlay.
        /// </summary>
        public JCOverlay(Window owner = null)
        {
            // With no explicit owner the active window is taken, unless that is this window
            // itself, because a window cannot own itself.
            this.Owner = owner;
            if (this.Owner == null)
            {
                Window active = JCWindowHelper.GetActiveWndow();
                if (active != this)
                    this.Owner = active;
            }
        }

        #endregion Constructors and destructor

        #region Public methods

        /// <summary>
        /// Hides the inherited Show and forwards with no explicit size.
        /// </summary>
        new public static bool? Show(string title, FrameworkElement control, object dataContext, Window owner = null)
        {
            return Show(title, control, dataContext, owner, null, null);
        }

        /// <summary>
        /// Shows a modal child window for a specific control, owned by the given window or else by the active window.
        /// </summary>
        public static bool? Show(string title, FrameworkElement control, object dataContext, Window owner, int? width, int? height)
        {
            // Falls back to the active window so the overlay still has an owner when the caller
            // passes none.
            if(owner == null)
                owner = JCWindowHelper.GetActiveWndow();
            return JCWindow.Show(title, control, owner, dataContext, width, height);
        }

        #endregion Public methods
    }
}

/*
 * A Popup that, each time it opens, adds the Win32 WS_EX_TRANSPARENT extended style to the native
 * window that hosts its content. The popup's child lives in its own HwndSource, which is reached
 * through PresentationSource.FromVisual. If there is no child or no such source, opening goes
 * ahead unchanged.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace OBVATO.Core.UI
{
  public class JCPopup : Popup
  {
    private const int WS_EX_TRANSPARENT = 0x00000020;
    private const int GWL_EXSTYLE = (-20);

    [DllImport("user32.dll")]
    static extern int GetWindowLong(IntPtr hwnd, int index);

    [DllImport("user32.dll")]
    static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

    public JCPopup()
    {
      Opened += JCPopup_Opened;
    }

    private void JCPopup_Opened(object sender, EventArgs e)
    {
      if(Child == null)
        return;

      var hwndSource = PresentationSource.FromVisual((System.Windows.Media.Visual)Child) as HwndSource;
      if (hwndSource == null)
        return;

      var wndHandle = hwndSource.Handle;
      var extendedStyle = GetWindowLong(wndHandle, GWL_EXSTYLE);
      // ORing the flag into the current value keeps every existing extended style bit.
      SetWindowLong(wndHandle, GWL_EXSTYLE, extendedStyle | WS_EX_TRANSPARENT);
    }
  }
}

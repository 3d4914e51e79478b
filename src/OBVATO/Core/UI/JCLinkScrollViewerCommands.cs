/*
 * Observable list of FrameworkElements that adds nothing to ObservableCollection, so edits raise
 * collection-change notifications.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public class JCLinkScrollViewerCommands : ObservableCollection<FrameworkElement>
    {
        public JCLinkScrollViewerCommands()
        {
        }
    }
}

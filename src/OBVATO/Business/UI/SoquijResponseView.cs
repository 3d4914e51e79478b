/*
 * Shows the HTML page held by a JCSoquijResponse in a WPF WebBrowser, inside a 900 by 700 modal
 * window with Print and Close buttons below it. GetDefaultControl builds the browser and loads the
 * page once the browser is loaded. The Print command acts on the document the browser then holds,
 * so it can run only after that load. Close ends the modal with true, which ShowDialog returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Shows the HTML page that a SOQUIJ service returned (a plumitif, a court roll, a notice of the
    /// service), with Print and Close.
    /// </summary>
    public abstract class SoquijResponseView : JCCoreView
    {
        private WebBrowser m_Browser;
        private ICommand m_PrintCommand;
        private ICommand m_CloseCommand;

        protected SoquijResponseView(JCSoquijResponse response, Context context) : base(context)
        {
            Response = response;
            Title = JCSoquijStrings.SoquijInfoTitle;
        }

        public JCSoquijResponse Response { get; private set; }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow() { Width = 900, Height = 700 };
            return ContainerManager.ShowModal(window, Title, ControlView, this);
        }

        public ICommand PrintCommand
        {
            get
            {
                if (m_PrintCommand == null)
                {
                    // The document is reached through dynamic because it is the browser's COM HTML
                    // document, and execCommand("Print", true, null) asks it to print with its
                    // print dialog shown. The can-execute check keeps the button disabled until
                    // the browser exists and has a document.
                    m_PrintCommand = new RelayCommand(x => ((dynamic)m_Browser.Document).execCommand("Print", true, null), x => m_Browser != null && m_Browser.Document != null);
                }
                return m_PrintCommand;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (m_CloseCommand == null)
                {
                    m_CloseCommand = new RelayCommand(x => ContainerManager.CloseContainer(true));
                }
                return m_CloseCommand;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            m_Browser = new WebBrowser();
            // Navigation waits for Loaded. A single space stands in for null or empty HTML, so the
            // browser is still given a document to load.
            m_Browser.Loaded += (sender, e) => m_Browser.NavigateToString(string.IsNullOrEmpty(Response.HTML) ? " " : Response.HTML);

            DockPanel panel = new DockPanel() { DataContext = this };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(new Button() { Content = JCSoquijStrings.PlumitifPrintTip, Command = PrintCommand });
            buttons.Children.Add(new Button() { Content = JCSoquijStrings.PlumitifClose, Command = CloseCommand });
            // The buttons are docked at the bottom and added before the browser, so the browser,
            // as the last child, fills the remaining space.
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(m_Browser);
            return panel;
        }
    }
}

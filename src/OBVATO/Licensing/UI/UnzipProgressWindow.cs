using System.Windows;
using System.Windows.Controls;
using Ionic.Zip;

namespace OBVATO.Licensing.UI
{
    /// <summary>
    /// Small window showing the progress of a zip extraction; the zip's ExtractProgress event is
    /// wired to zip_ExtractProgress, which may be raised from another thread.
    /// </summary>
    public class UnzipProgressWindow : Window
    {
        private readonly ProgressBar m_progress;

        public UnzipProgressWindow()
        {
            Title = LicensingStrings.Txt_Unzip803Title;
            Width = 400;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            m_progress = new ProgressBar() { Height = 20, Margin = new Thickness(10), Minimum = 0, Maximum = 1 };
            Content = m_progress;
        }

        public void zip_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            if (e.EntriesTotal <= 0)
                return;

            int total = e.EntriesTotal;
            int done = e.EntriesExtracted;
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                m_progress.Maximum = total;
                m_progress.Value = done;
            }));
        }
    }
}

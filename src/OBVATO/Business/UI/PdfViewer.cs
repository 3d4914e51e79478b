using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Shows the PDF file of PdfPath (a preview built on disk, such as the account statements of the
    /// wizard) in the system's browser control, which hands it to the installed PDF reader.
    /// </summary>
    public class PdfViewer : ContentControl
    {
        public static readonly DependencyProperty PdfPathProperty = DependencyProperty.Register(
            "PdfPath", typeof(string), typeof(PdfViewer), new PropertyMetadata(null, OnPdfPathChanged));

        public string PdfPath
        {
            get { return (string)GetValue(PdfPathProperty); }
            set { SetValue(PdfPathProperty, value); }
        }

        private static void OnPdfPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PdfViewer viewer = (PdfViewer)d;
            string path = e.NewValue as string;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                viewer.Content = null;
                return;
            }

            WebBrowser browser = viewer.Content as WebBrowser;
            if (browser == null)
            {
                browser = new WebBrowser();
                viewer.Content = browser;
            }
            browser.Navigate(new Uri(Path.GetFullPath(path)));
        }
    }
}

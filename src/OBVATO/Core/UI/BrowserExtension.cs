/*
 * Adds an attached Html property to WebBrowser so that bound HTML markup is shown in the browser:
 * each change of the value navigates the browser to that string.
 */
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    public static class BrowserExtension
    {
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.RegisterAttached("Html", typeof(string), typeof(BrowserExtension), new FrameworkPropertyMetadata(OnHtmlChanged));

        [AttachedPropertyBrowsableForType(typeof(WebBrowser))]
        public static string GetHtml(WebBrowser d)
        {
            return (string)d.GetValue(HtmlProperty);
        }

        public static void SetHtml(WebBrowser d, string value)
        {
            d.SetValue(HtmlProperty, value);
        }

        static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WebBrowser webBrowser = d as WebBrowser;
            if (webBrowser != null)
            {
                string html = e.NewValue as string;
                // A null or empty value loads an empty html document, so clearing the binding
                // replaces the previous page with a blank one.
                webBrowser.NavigateToString(string.IsNullOrEmpty(html) ? "<html></html>" : html);
            }
        }
    }
}

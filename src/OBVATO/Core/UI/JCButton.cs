/*
 * Button whose Content is looked up by key: setting ContentResourceKey runs the change callback,
 * which replaces Content with the entry stored under that key in JCCoreControl.ResourceDictionary.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public class JCButton : Button
    {
        public JCButton()
        {
        }

        public string ContentResourceKey
        {
            get { return (string)GetValue(ContentResourceKeyProperty); }
            set { SetValue(ContentResourceKeyProperty, value); }
        }
        public static readonly DependencyProperty ContentResourceKeyProperty = DependencyProperty.Register("ContentResourceKey", typeof(string), typeof(JCButton),
           new PropertyMetadata((d, e) => { (d as JCButton).SyncContent(); }));

        
        #region Private-Methods

        private void SyncContent()
        {
            // Runs only from the property-change callback, so a later change to the dictionary
            // entry is not shown until the key itself changes.
            Content = JCCoreControl.ResourceDictionary[ContentResourceKey];
        }
        #endregion
    }
}

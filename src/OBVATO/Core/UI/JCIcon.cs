/*
 * An icon control whose look comes from a style: its type's default style, or one named by
 * resource key.
 */
using OBVATO.Core.UI;
using System.Windows;

namespace OBVATO.Core.UI
{
    public class JCIcon : JCCoreControl
    {
        public JCIcon()
        {
           
        }

        public JCIcon(string styleResourceKey)
        {
            // A resource reference, so the style follows later changes to that resource.
            this.SetResourceReference(StyleProperty, styleResourceKey);
        }

        static JCIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(JCIcon), new FrameworkPropertyMetadata(typeof(JCIcon)));
        }
    }
}

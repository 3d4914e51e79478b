/*
 * Gives WPF a Freezable that holds one value of any type in its Data dependency property, so a
 * value bound into it can be bound to again elsewhere.
 */
using System.Windows;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Hack to bind a dependency property to another dependency property.
    /// </summary>
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable needs this factory for cloning. It returns an empty proxy, and Data is then
        /// copied onto it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
    }
}

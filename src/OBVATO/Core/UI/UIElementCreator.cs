/*
 * Factory delegate that produces a new UI element on each call.
 */
using System.Windows;

namespace OBVATO.Core.UI
{
    public delegate UIElement UIElementCreator();   
}

/*
 * Searches the visual tree below a root element, fixed at construction, for the first descendant
 * with a given Name or the first focusable element. The public methods start the search from the
 * stored root, and each private overload does the recursive walk. Children are visited in index
 * order, and each child's whole subtree is searched before its next sibling, so the result is the
 * first match in pre-order.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace OBVATO.Core
{
    public class JCVisualTreeHelper
    {
        private UIElement m_parent;

        public JCVisualTreeHelper(UIElement parent)
        {
            m_parent = parent;
        }

        /// <summary>
        /// Only descendants are compared, never the root itself; when nothing matches it writes a
        /// console message and returns null.
        /// </summary>
        public UIElement FindChildWithName(string name)
        {
            UIElement element = FindChildWithName(m_parent, name);

            if (element == null)
                Console.WriteLine("Could not find element named 'Popup'.");

            return element;
        }

        /// <summary>
        /// Unlike the name search, this checks the root itself first, so a focusable root is
        /// returned without walking its children.
        /// </summary>
        public UIElement FindFirstFocusableElement()
        {
            if (m_parent == null)
                return null;

            if (m_parent.Focusable)
                return m_parent;

            return FindFirstFocusableElement(m_parent);
        }

        private UIElement FindChildWithName(DependencyObject parent, string name)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            UIElement element = null;
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject childObject = VisualTreeHelper.GetChild(parent, i);
                // A match ends the loop; otherwise the child's own subtree is searched before its
                // next sibling. For example, with children A and B where B is named n and a
                // descendant X of A is also named n, X is returned.
                if (childObject is FrameworkElement && name.Equals(((FrameworkElement)childObject).Name))
                {
                    element = (UIElement)childObject;
                    break;
                }

                element = FindChildWithName(childObject, name);
                if (element != null)
                    break;
            }

            return element;
        }

        private UIElement FindFirstFocusableElement(DependencyObject parent)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            UIElement element = null;
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject childObject = VisualTreeHelper.GetChild(parent, i);

                // Visuals that are not UIElements are never candidates, but their subtrees are
                // still searched; only Focusable is tested, not visibility or IsEnabled.
                if (childObject is UIElement && ((UIElement)childObject).Focusable)
                {
                    element = (UIElement)childObject;
                    break;
                }

                element = FindFirstFocusableElement(childObject);
                if (element != null)
                    break;
            }

            return element;
        }
    }
}

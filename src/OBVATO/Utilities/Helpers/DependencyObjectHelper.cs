/*
 * Collects the bindings set on a WPF element by listing its properties through the markup
 * serialization API. GetDependencyProperties and GetAttachedProperties each walk the MarkupObject
 * that MarkupWriter produces for the element. GetBindingObjects combines both lists and asks
 * BindingOperations for the binding on each property.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup.Primitives;

namespace OBVATO.Utilities.Helpers
{
    public static class DependencyObjectHelper
    {
        public static List<BindingBase> GetBindingObjects(object element)
        {
            List<BindingBase> result = new List<BindingBase>();
            List<System.Windows.DependencyProperty> props = new List<DependencyProperty>();
            props.AddRange(GetDependencyProperties(element));
            props.AddRange(GetAttachedProperties(element));

            foreach (var prop in props)
            {
                // Properties without a binding give null and are skipped, so the result holds only
                // the bindings actually set.
                var binding = BindingOperations.GetBindingBase(element as DependencyObject, prop);
                if (binding != null)
                {
                    result.Add(binding);
                }
            }

            return result;
        }

        public static List<DependencyProperty> GetDependencyProperties(object element)
        {
            List<DependencyProperty> result = new List<DependencyProperty>();

            // Only properties reported by the element's markup object are found; a null markup
            // object yields an empty list.
            MarkupObject markupObject = System.Windows.Markup.Primitives.MarkupWriter.GetMarkupObjectFor(element);
            if (markupObject != null)
            {
                foreach (MarkupProperty mp in markupObject.Properties)
                {
                    // Properties without a DependencyProperty are plain CLR properties and cannot
                    // carry a binding, so they are skipped.
                    if (mp.DependencyProperty != null)
                    {
                        result.Add(mp.DependencyProperty);
                    }
                }
            }
            return result;

        }

        public static List<DependencyProperty> GetAttachedProperties(object element)
        {
            List<DependencyProperty> result = new List<DependencyProperty>();

            MarkupObject markupObject = System.Windows.Markup.Primitives.MarkupWriter.GetMarkupObjectFor(element);
            if (markupObject != null)
            {
                foreach (MarkupProperty mp in markupObject.Properties)
                {
                    // Only properties the markup object flags as attached are kept.
                    if (mp.IsAttached)
                    {
                        result.Add(mp.DependencyProperty);
                    }
                }
            }
            return result;
        }
    }
}

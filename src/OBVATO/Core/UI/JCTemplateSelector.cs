using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// This class allows us to select a template according to the DataContext value result type
    /// </summary>
    public class JCTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Registered as inherited, so a collection set on an ancestor applies to all descendants.
        /// The default is null; GetTemplates gives an element without a value its own collection.
        /// </summary>
        public static readonly DependencyProperty TemplatesProperty =
            DependencyProperty.RegisterAttached("Templates", typeof(TemplateCollection),
            typeof(JCTemplateSelector),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));                 

        public static TemplateCollection GetTemplates(UIElement element)
        {
            var collection = (TemplateCollection)element.GetValue(TemplatesProperty);
            if (collection == null)
            {
                collection = new TemplateCollection();
                element.SetValue(TemplatesProperty, collection);
            }
            return collection;
        }

        public static void SetTemplates(UIElement element, TemplateCollection collection)
        {
            element.SetValue(TemplatesProperty, collection);
        }

        /// <summary>
        /// Takes the first entry whose type accepts the item, including base types and interfaces,
        /// so list specific types before general ones. Falls back to the base selector when the
        /// container isn't a UIElement, there are no entries, or nothing matches.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(container is UIElement))
                return base.SelectTemplate(item, container);

            TemplateCollection templates = (TemplateCollection)container.GetValue(TemplatesProperty);

            if (templates == null || templates.Count == 0)
                return base.SelectTemplate(item, container);

            // A null item never matches, since IsInstanceOfType returns false for null.
            foreach (var template in templates)
                if (template.Value.IsInstanceOfType(item))
                    return template.DataTemplate;

            return base.SelectTemplate(item, container);
        }
    }

    public class TemplateCollection : List<Template>
    {
        public TemplateCollection() { }
    }

    /// <summary>
    /// The <see cref="System.Type"/> is the type of the DataContext, and 
    /// <see cref="System.Windows.DataTemplate"/> is the template to use when the type is the same
    /// </summary>
    public class Template : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(System.Type), typeof(Template));

        public static readonly DependencyProperty DataTemplateProperty =
            DependencyProperty.Register("DataTemplate", typeof(DataTemplate), typeof(Template));

        public System.Type Value
        {
            get { return (System.Type)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public DataTemplate DataTemplate
        {
            get { return (DataTemplate)GetValue(DataTemplateProperty); }
            set { SetValue(DataTemplateProperty, value); }
        }
    }
}

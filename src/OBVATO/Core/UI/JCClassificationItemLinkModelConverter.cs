using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// JCClassificationItemLinkModelConverter
    /// </summary>
    public class JCClassificationItemLinkModelConverter : JCBaseConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JCClassificationItemLinkModelConverter"/> class.
        /// </summary>
        public JCClassificationItemLinkModelConverter()
        {
        }

        /// <summary>
        /// Converts the specified values.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            // Expects exactly two values: the bound item and its owning collection model; the
            // item's type picks the wrapper.
            if (values.Length == 2 && values[0] is ClassificationItemLink )
            {
                // A second value of another type gives a null collection model.
                return new JCClassificationItemLinkModel(values[0] as ClassificationItemLink, values[1] as JCClassificationItemLinkCollectionModel);
            }
            else if (values.Length == 2 && values[0] is ClassificationItemDependency)
            {
                return new JCClassificationDependencyModel(values[0] as ClassificationItemDependency, values[1] as JCClassificationItemDependenciesCollectionModel);
            }

            // Any other shape or type gives null.
            return null;
        }
    }
}

/*
 * Builds a ClassificationItemLinkView from a multi-binding pair of link model and collection view;
 * any other input gives null. If the second value is not a collection view, the resulting view has
 * no choice list and reports read-only.
 */
using System;
using OBVATO.Business.Model;
using OBVATO.Core.UI;
using System.Globalization;

namespace OBVATO.Business.UI
{
    public class ClassificationItemLinkViewConverter : JCBaseConverter
    {
        public ClassificationItemLinkViewConverter()
        {
        }

        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length == 2 && values[0] is ClassificationItemLinkModel)
            {
                return new ClassificationItemLinkView(values[0] as ClassificationItemLinkModel, values[1] as ClassificationItemLinkCollectionView);
            }

            return null;
        }
    }
}

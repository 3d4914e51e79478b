/*
 * Converts a bound Accountant into a JCAccountantWrapper built with the current context from the
 * shared Contexts singleton; any other value, null included, converts to null.
 */
using OBVATO.Core.BusinessWrappers;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;

namespace OBVATO.Business.UI
{
    public class JCAccountantWrapperConverter : JCBaseConverter
    {
        public JCAccountantWrapperConverter() 
        {
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Accountant accountant = value as Accountant;
            if (accountant != null)
            {
                // The context is read on each conversion, not when the converter is created.
                return new JCAccountantWrapper(Singleton<Contexts>.Instance.CurrentContext, accountant);
            }
            return null;
        }
    }
}

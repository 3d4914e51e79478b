/*
 * Turns a BankInfo bound in the UI into a JCBankInfoWrapper built with the current context from
 * the shared Contexts singleton.
 */
using System;
using System.Windows.Data;

using OBVATO.Core.BusinessWrappers;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class JCBankInfoWrapperConverter: JCBaseConverter
    {
        #region constructor

        public JCBankInfoWrapperConverter()
        {
        }

        #endregion

        #region IValueConverter

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BankInfo item = value as BankInfo;
            // Any value that is not a BankInfo, including null, converts to null.
            if (item != null)
            {
                return new JCBankInfoWrapper(Utilities.Singleton<Core.DataObjects.Contexts>.Instance.CurrentContext, item);
            }

            return null;
        }

        #endregion
    }
}

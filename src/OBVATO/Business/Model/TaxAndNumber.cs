/*
 * Pairs a tax with a number string as a bindable value, raising a change notification for a
 * property only when the assigned value differs from the stored one.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class TaxAndNumber : JCBaseModel
    {
        //
        //  Private variables
        //
        private Tax m_Tax;
        private string m_Number;

        //
        //  Properties
        //
        public Tax Tax
        {
            get { return m_Tax; }
            set
            {
                if (m_Tax != value)
                {
                    m_Tax = value;
                    NotifyPropertyChanged("Tax");
                }
            }
        }
        public string Number
        {
            get { return m_Number; }
            set
            {
                if (m_Number != value)
                {
                    m_Number = value;
                    NotifyPropertyChanged("Number");
                }
            }
        }
    }

}

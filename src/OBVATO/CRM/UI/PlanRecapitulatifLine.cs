/*
 * Holds one row of a plan summary: a subtotal, two tax amounts (GST and QST), a total and a
 * description, and tells bound listeners when any of them changes. Each setter stores the new
 * value and calls NotifyPropertyChanged with its own property name, but only when the value
 * actually differs.
 */
using OBVATO.CRM;

namespace OBVATO.CRM.UI
{
    public class PlanRecapitulatifLine : System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Does nothing when no handler is attached. The name passed must match the property name
        /// exactly, or bound views will not refresh.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }



        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private double m_SubTotal;

        public double SubTotal
        {
            get
            {
                return this.m_SubTotal;
            }
            set
            {
                // An equal value raises nothing. NaN compares unequal to itself, so assigning NaN
                // raises the event on every assignment.
                if ((this.m_SubTotal != value))
                {
                    this.m_SubTotal = value;
                    this.NotifyPropertyChanged("SubTotal");
                }
            }
        }

        private double m_TaxGST;

        public double TaxGST
        {
            get
            {
                return this.m_TaxGST;
            }
            set
            {
                if ((this.m_TaxGST != value))
                {
                    this.m_TaxGST = value;
                    this.NotifyPropertyChanged("TaxGST");
                }
            }
        }

        private double m_TaxQST;

        public double TaxQST
        {
            get
            {
                return this.m_TaxQST;
            }
            set
            {
                if ((this.m_TaxQST != value))
                {
                    this.m_TaxQST = value;
                    this.NotifyPropertyChanged("TaxQST");
                }
            }
        }

        private double m_Total;

        public double Total
        {
            get
            {
                return this.m_Total;
            }
            set
            {
                // Nothing here derives Total from SubTotal and the taxes, so callers must set it
                // themselves.
                if ((this.m_Total != value))
                {
                    this.m_Total = value;
                    this.NotifyPropertyChanged("Total");
                }
            }
        }

        private string m_Description;

        public string Description
        {
            get
            {
                return this.m_Description;
            }
            set
            {
                // String comparison is by value, and a change from null to empty counts as a
                // change.
                if ((this.m_Description != value))
                {
                    this.m_Description = value;
                    this.NotifyPropertyChanged("Description");
                }
            }
        }
    }
}

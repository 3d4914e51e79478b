/*
 * Carries the parameters for a tax rebate report: a covering period given by start and end dates,
 * a GL account, a supplier actor and an optional supplier matter. Each setter assigns and raises a
 * change notification only when the value differs. The factory registers a parameterless
 * constructor with MetaDataFactoryRegister so the framework can create an empty instance.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Properties;

namespace OBVATO.Core.MetaData
{
    public class TaxRebateReportParams : BaseMetaData
    {
        #region Attribute

        /// <summary>
        /// Non-nullable dates, so unset bounds read as DateTime.MinValue, and nothing here checks
        /// that the start is before the end.
        /// </summary>
        private DateTime m_StartPeriodCoveringDate;
        private DateTime m_EndPeriodCoveringDate;
        /// <summary>
        /// Unset ids read as 0.
        /// </summary>
        private Int32 m_GLAccountId;
        private Int32 m_SupplierActorId;
        private Int32? m_SupplierMatterId;

        #endregion

        #region Properties

        public DateTime StartPeriodCoveringDate
        {
            get { return this.m_StartPeriodCoveringDate; }
            set
            {
                if (this.m_StartPeriodCoveringDate != value)
                {
                    this.m_StartPeriodCoveringDate = value;
                    this.NotifyPropertyChanged("StartPeriodCoveringDate");
                }
            }
        }

        public DateTime EndPeriodCoveringDate
        {
            get { return this.m_EndPeriodCoveringDate; }
            set
            {
                if (this.m_EndPeriodCoveringDate != value)
                {
                    this.m_EndPeriodCoveringDate = value;
                    this.NotifyPropertyChanged("EndPeriodCoveringDate");
                }
            }
        }
        
        public Int32 GLAccountId
        {
            get { return this.m_GLAccountId; }
            set
            {
                if (this.m_GLAccountId != value)
                {
                    this.m_GLAccountId = value;
                    this.NotifyPropertyChanged("GLAccountId");
                }
            }
        }

        public Int32 SupplierActorId
        {
            get { return this.m_SupplierActorId; }
            set
            {
                if (this.m_SupplierActorId != value)
                {
                    this.m_SupplierActorId = value;
                    this.NotifyPropertyChanged("SupplierActorId");
                }
            }
        }

        /// <summary>
        /// Nullable so the report can run without restricting to one supplier matter.
        /// </summary>
        public Int32? SupplierMatterId
        {
            get { return this.m_SupplierMatterId; }
            set
            {
                if (this.m_SupplierMatterId != value)
                {
                    this.m_SupplierMatterId = value;
                    this.NotifyPropertyChanged("SupplierMatterId");
                }
            }
        }

        #endregion
    }


    public class TaxRebateReportParamsFactory : MetaDataFactoryRegister<TaxRebateReportParams>
    {
        public TaxRebateReportParamsFactory() 
            : base(() => new TaxRebateReportParams())
        { }
    }
}

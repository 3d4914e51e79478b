/*
 * Holds the editable parameters of the tax rebate report: the covering period, the refund GL
 * account and the supplier matter, whose client-or-supplier actor is the one to invoice.
 * InitializeParams loads the saved TaxRebateReportParams, or creates a new unsaved record when
 * none exists. Every setter writes through to that params object, so the wizard can save the
 * record as it stands. IsValid requires both the refund account and a resolved supplier actor.
 */
using System;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System.Linq;
using OBVATO.Core.BusinessTools.DocGenerator;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// UI model for customizing parameters for the tax rebates report
    /// </summary>
    public class TaxRebateParamsModel : JCBaseModel
    {
        public TaxRebateParamsModel(Context context)
        {
            m_Context = context;
            InitializeParams();
        }

        //--------------------------------------------------
        public void InitializeParams()
        {
            m_ReportMetaData = BTReportParams.GetTaxRebateReportParams(m_Context);
            if (m_ReportMetaData == null) {
                // With no saved parameters, a fresh MetaData with an empty params object is
                // created. It must be attached before the period setters run, because they write
                // into ReportParams. Both period defaults come from BTTax when given null.
                m_ReportMetaData = new MetaData(m_Context);
                m_ReportMetaData.MetaDataObject = new TaxRebateReportParams();
                StartDateCoveringPeriod = BTTax.GetStartDateCoveringPeriodFromMetaData(null);
                EndDateCoveringPeriod = BTTax.GetEndDateCoveringPeriodFromMetaData(null);
            }
            else {
                StartDateCoveringPeriod = BTTax.GetStartDateCoveringPeriodFromMetaData(ReportParams);
                EndDateCoveringPeriod = BTTax.GetEndDateCoveringPeriodFromMetaData(ReportParams);
                // The field is set directly, bypassing the setter, so no notification fires and
                // GLAccountId is not rewritten.
                m_GLAccountTaxRefund = Singleton<GLAccountCreator>.Instance.Create(ReportParams.GLAccountId, m_Context);
                // A saved matter id takes precedence. Params holding only a supplier actor id fall
                // back to the first indexed matter whose supplier actor matches; if none is found,
                // the matter stays unset. Assigning SupplierMatterId runs its setter, which
                // resolves the supplier actor to invoice.
                if (ReportParams.SupplierMatterId.HasValue) {
                    SupplierMatterId = ReportParams.SupplierMatterId;
                }
                else if (ReportParams.SupplierActorId > 0) {
                    var matters = new IndexedMatterCollection(m_Context);
                    matters.Load(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.SupplierActorId, ReportParams.SupplierActorId));
                    if (matters.Count > 0) SupplierMatterId = matters.First().Id;
                }
            }
        }

        //--------------------------------------------------
        public bool IsValid()
        {
            // The wizard's CanExecuteNext uses this to keep the parameter step open. The supplier
            // actor is set only through SupplierMatterId.
            return (GLAccountTaxRefund != null) && (SupplierActorToInvoice != null);
        }

        // -----------------------------
        // public properties
        // -----------------------------

        public DateTime StartDateCoveringPeriod
        {
            get { return m_StartDateCoveringPeriod; }
            set {
                if (m_StartDateCoveringPeriod != value) {
                    m_StartDateCoveringPeriod = value;
                    // Each period change is copied into the params object, so saving
                    // ReportMetaData persists it.
                    ReportParams.StartPeriodCoveringDate = value;
                    NotifyPropertyChanged(nameof(StartDateCoveringPeriod));
                }
            }
        }
        public DateTime EndDateCoveringPeriod
        {
            get { return m_EndDateCoveringPeriod; }
            set {
                if (m_EndDateCoveringPeriod != value) {
                    m_EndDateCoveringPeriod = value;
                    ReportParams.EndPeriodCoveringDate = value;
                    NotifyPropertyChanged(nameof(EndDateCoveringPeriod));
                }
            }
        }

        public GLAccount GLAccountTaxRefund
        {
            get { return m_GLAccountTaxRefund; }
            set {
                if (m_GLAccountTaxRefund != value) {
                    m_GLAccountTaxRefund = value;
                    // Setting null leaves the previously stored GLAccountId in the params. Number
                    // and Name are derived from this account, so their notifications are raised as
                    // well.
                    if (m_GLAccountTaxRefund != null) ReportParams.GLAccountId = m_GLAccountTaxRefund.Id;
                    NotifyPropertyChanged(nameof(GLAccountTaxRefund));
                    NotifyPropertyChanged(nameof(GLAccountTaxRefundNumber));
                    NotifyPropertyChanged(nameof(GLAccountTaxRefundName));
                }
            }
        }

        //--------------------------------------------------
        public string GLAccountTaxRefundNumber
        {
            get {
                if (GLAccountTaxRefund == null)
                    return string.Empty;
                else
                    return GLAccountTaxRefund.Number;
            }
        }

        //--------------------------------------------------
        public string GLAccountTaxRefundName
        {
            get {
                if (GLAccountTaxRefund == null)
                    return string.Empty;
                else
                    return GLAccountTaxRefund.Name.ToString();
            }
        }

        //--------------------------------------------------
        public int? SupplierMatterId
        {
            get { return m_SupplierMatterId; }
            set {
                if (m_SupplierMatterId != value) {
                    m_SupplierMatterId = value;
                    ReportParams.SupplierMatterId = value;
                    // A positive id loads the matter and takes its number, then takes the actor
                    // and actor id of its client-or-supplier intervenor. If the matter or the
                    // intervenor is not found, the earlier number and supplier remain. Null, zero
                    // or a negative id clears the number and the supplier but leaves
                    // ReportParams.SupplierActorId as it was.
                    if (m_SupplierMatterId != null && m_SupplierMatterId.Value > 0) {
                        var supplierMatter = Singleton<MatterCreator>.Instance.Create(m_SupplierMatterId.Value, m_Context);
                        if (supplierMatter != null) {
                            SupplierMatterNumber = supplierMatter.Number;
                            var supplierIntervenor = supplierMatter.GetClientOrSupplier();
                            if (supplierIntervenor != null) {
                                m_SupplierToInvoice = supplierIntervenor.Actor;
                                ReportParams.SupplierActorId = supplierIntervenor.ActorId;
                            }
                        }

                    }
                    else {
                        SupplierMatterNumber = string.Empty;
                        m_SupplierToInvoice = null;
                    }
                    // SupplierActorToInvoice has no setter, so its notification and the one for
                    // the derived SupplierActorName are raised here.
                    NotifyPropertyChanged(nameof(SupplierActorToInvoice));
                    NotifyPropertyChanged(nameof(SupplierMatterId));
                    NotifyPropertyChanged(nameof(SupplierActorName));
                }
            }
        }

        //--------------------------------------------------
        public string SupplierMatterNumber
        {
            get { return m_SupplierMatterNumber; }
            set {
                if (m_SupplierMatterNumber != value) {
                    m_SupplierMatterNumber = value;
                    NotifyPropertyChanged(nameof(SupplierMatterNumber));
                }
            }
        }

        //--------------------------------------------------
        public Actor SupplierActorToInvoice
        {
            get { return m_SupplierToInvoice; }
        }

        //--------------------------------------------------
        public string SupplierActorName
        {
            get {
                if (SupplierActorToInvoice == null)
                    return string.Empty;
                else
                    return SupplierActorToInvoice.DisplayName;
            }
        }

        //--------------------------------------------------
        public bool IsFirstRebate
        {
            // The wizard uses this when saving to choose between creating a new metadata record
            // and saving this one again.
            get { return ReportMetaData.IsNew; }
        }

        //--------------------------------------------------
        internal MetaData ReportMetaData
        {
            get { return m_ReportMetaData; }
        }

        //--------------------------------------------------
        internal TaxRebateReportParams ReportParams
        {
            get { return m_ReportMetaData.MetaDataObject as TaxRebateReportParams; }
        }

        // -----------------------------
        // Private members
        // -----------------------------

        private DateTime m_StartDateCoveringPeriod;
        private DateTime m_EndDateCoveringPeriod;
        private GLAccount m_GLAccountTaxRefund;
        private int? m_SupplierMatterId;
        private string m_SupplierMatterNumber;
        private Actor m_SupplierToInvoice;
        private MetaData m_ReportMetaData;
        private Context m_Context;
    }
}

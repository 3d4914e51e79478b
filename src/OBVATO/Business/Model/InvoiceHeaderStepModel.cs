/*
 * Holds the header values of an invoice step: invoice date, latest TEC date, invoice object text
 * and financial template. The constructor pre-fills the invoice object from the matter's last
 * invoice or from the matter description. Setting the invoice date pulls the TEC date back if it
 * is later. Setting TemplateId loads the template and, when its definition is an invoice
 * definition, the Template as well.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.MetaData;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.MultiEntities;

namespace OBVATO.Business.Model
{
    /// <summary>
    ///  This class is the model the invoice header ui data logic
    /// </summary>
    public class InvoiceHeaderStepModel : JCBaseModel
    {
        #region Members

        private DateTime? m_InvoiceDate;
        private DateTime? m_MaxTECDate;
        private String m_InvoiceObject;
        private int m_TemplateId;
        private FinancialTemplate m_FinancialTemplateRef;
        private Context m_Context;
        private int? m_MatterId;

        #endregion

        #region Private getter/setter

        /// <summary>
        /// Returns empty without a matter, otherwise the last invoice's object when it is
        /// non-empty, falling back to the matter description.
        /// </summary>
        private String GetInvoiceObject()
        {
            if (!m_MatterId.HasValue) return string.Empty;

            Matter matter = Singleton<MatterCreator>.Instance.Create(m_MatterId.Value, m_Context);
            ClientTransaction lastInvoice = BTSubLedgerTransaction.GetLastInvoiceFromMatterId(m_MatterId.Value, m_Context);

            if (lastInvoice == null)
                return matter.Description;

            return lastInvoice.Invoice != null && !string.IsNullOrEmpty(lastInvoice.Invoice.InvoiceObject) ? lastInvoice.Invoice.InvoiceObject : matter.Description;
        }


        #endregion

        #region Constructors

        /// <summary>
        /// The context and matter id are stored first because GetInvoiceObject reads both.
        /// </summary>
        public InvoiceHeaderStepModel(Context context, int? matterId)
        {
            m_Context = context;
            m_MatterId = matterId;
            m_InvoiceObject = GetInvoiceObject();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The invoice date.
        /// </summary>
        public DateTime? InvoiceDate
        {
            get { return m_InvoiceDate; }
            set
            {
                if (m_InvoiceDate != value)
                {
                    m_InvoiceDate = value;
                    NotifyPropertyChanged("InvoiceDate");
                    // Keeps the TEC date no later than the invoice date, so a 31 March TEC date
                    // becomes 15 March when the invoice date is set to 15 March. The lifted
                    // comparison is false when either value is null, so clearing the invoice date
                    // leaves the TEC date unchanged.
                    if (MaxTECDate > value) MaxTECDate = value;
                }
            }
        }

        /// <summary>
        /// The maximun TEC Date.
        /// </summary>
        public DateTime? MaxTECDate
        {
            get { return m_MaxTECDate; }
            set
            {
                if (m_MaxTECDate != value)
                {
                    m_MaxTECDate = value;
                    NotifyPropertyChanged("MaxTECDate");
                }

            }
        }

        /// <summary>
        /// The invoice object for client.
        /// </summary>
        public String InvoiceObject
        {
            get { return m_InvoiceObject; }
            set
            {
                if (m_InvoiceObject != value)
                {
                    m_InvoiceObject = value;
                    NotifyPropertyChanged("InvoiceObject");
                }
            }
        }

        public string TemplateName
        {
            get { return FinancialTemplateRef != null ? FinancialTemplateRef.Name.ToString() : string.Empty; }
        }

        /// <summary>
        /// The getter reads from the loaded template, not from m_TemplateId. A positive id loads
        /// the template through its creator, and zero or a negative id clears it.
        /// </summary>
        public int TemplateId
        {
            get { return FinancialTemplateRef != null ? FinancialTemplateRef.Id : 0; }
            set
            {
                if (TemplateId != value)
                {
                    m_TemplateId = value;
                    if (value > 0)
                        FinancialTemplateRef = Singleton<FinancialTemplateCreator>.Instance.Create(m_TemplateId, m_Context);
                    else
                        FinancialTemplateRef = null;
                    NotifyPropertyChanged("TemplateId");
                }
            }
        }

        /// <summary>
        /// Gets the template used to create the invoice.
        /// </summary>
        public FinancialTemplate FinancialTemplateRef
        {
            get { return m_FinancialTemplateRef; }
            private set
            {
                if (m_FinancialTemplateRef != value)
                {
                    m_FinancialTemplateRef = value;
                    NotifyPropertyChanged("FinancialTemplateRef");
                    NotifyPropertyChanged("TemplateName");
                    // Template changes only when the new template's definition is an invoice
                    // definition. A null template or another definition kind leaves the previous
                    // Template in place.
                    if (value != null && value.Definition is InvoiceModelDef)
                        Template = value.Definition as InvoiceModelDef;
                }
            }
        }

        private InvoiceModelDef m_Template;
        public InvoiceModelDef Template
        {
            get { return m_Template; }
            set
            {
                if (m_Template != value)
                {
                    m_Template = value;
                    NotifyPropertyChanged("Template");
                }
            }
        }

        #endregion
    }
}

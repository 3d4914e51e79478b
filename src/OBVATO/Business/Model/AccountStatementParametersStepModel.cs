/*
 * Holds the parameters chosen in the first wizard step: the statement date, the cut-off for shown
 * transactions, the minimum number of days since the last notice, and the statement template.
 * Every setter stores the value and raises PropertyChanged only when it differs, which lets the
 * wizard reset its matter list when the date or the day threshold changes. The template is
 * selected by id. Setting the id loads the template model, and from then on that model alone
 * determines the reported id and name.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools.Financial;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Business.Model;
using OBVATO.Utilities.Security;
using OBVATO.Classes;
using OBVATO.Utilities.Serialization;
using OBVATO.Utilities.Logging;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Paramètre de l'étape
    /// </summary>
    public class AccountStatementParametersStepModel : JCBaseModel
    {
        private DateTime? m_StatementDate;
        private DateTime? m_ShowTransAfter;
        private int? m_DaysToConsiderBefore;
        private int m_TemplateId;
        private AccountStatementTemplateModel m_TemplateModelRef;

        private Context m_Context;

        public AccountStatementParametersStepModel(Context context)
        {
            this.m_Context = context;
        }

        public DateTime? StatementDate
        {
            get { return m_StatementDate; }
            set
            {
                // Nullable comparison: null against null counts as no change, so no notification
                // is raised.
                var current = m_StatementDate;
                var newValue = value;
                if(current != newValue)
                {
                    m_StatementDate = value;
                    NotifyPropertyChanged("StatementDate");
                }
            }
        }

        public DateTime? ShowTransAfter
        {
            get { return m_ShowTransAfter; }
            set
            {
                var current = m_ShowTransAfter;
                var newValue = value;
                if (current != newValue)
                {
                    m_ShowTransAfter = value;
                    NotifyPropertyChanged("ShowTransAfter");
                }
            }
        }

        /// <summary>
        /// Null means matters are not filtered by their last notice date when the wizard builds its
        /// matter list.
        /// </summary>
        public int? DaysToConsiderBefore
        {
            get { return m_DaysToConsiderBefore; }
            set
            {
                var current = m_DaysToConsiderBefore;
                var newValue = value;
                if (current != newValue)
                {
                    m_DaysToConsiderBefore = value;
                    NotifyPropertyChanged("DaysToConsiderBefore");
                }
            }
        }

        public string TemplateName
        {
            // Empty string when no template is loaded.
            get { return TemplateModelRef != null ? TemplateModelRef.Name.ToString() : string.Empty; }
        }

        public int TemplateId
        {
            // Read from the loaded template rather than from m_TemplateId, so it is 0 whenever no
            // template is loaded.
            get { return TemplateModelRef != null ? TemplateModelRef.Id : 0; }
            set
            {
                // Compares with the loaded template's id, so assigning the id already loaded does
                // nothing and the template is not reloaded.
                var current = TemplateId;
                var newValue = value;
                if (current != newValue)
                {
                    m_TemplateId = value;
                    
                    // Any positive id loads a new template through the creator; zero or a negative
                    // id clears it, and TemplateId then reads 0.
                    if(value > 0)
                        TemplateModelRef = new AccountStatementTemplateModel(Singleton<FinancialTemplateCreator>.Instance.Create(m_TemplateId,m_Context));
                    else
                        TemplateModelRef = null;

                    NotifyPropertyChanged("TemplateId");
                }
            }
        }

        public AccountStatementTemplateModel TemplateModelRef
        {
            get { return m_TemplateModelRef; }
            // Private, so the template can change only through TemplateId. TemplateName is
            // notified too because it is derived from this value.
            private set
            {
                var current = m_TemplateModelRef;
                var newValue = value;
                if (current != newValue)
                {
                    m_TemplateModelRef = value;
                    NotifyPropertyChanged("TemplateModelRef");
                    NotifyPropertyChanged("TemplateName");
                }
            }
        }
    }
}

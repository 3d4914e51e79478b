using System;
using System.Collections.Generic;
using OBVATO.Core.BusinessTools;
using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A template of a financial document (invoice, statement, receipt, check...): its type, its
    /// localized name and description, and its definition (the meta data of the layout, e.g. a
    /// CheckPrintModelDef).
    /// </summary>
    public class FinancialTemplate : BusinessObject
    {
        private LocalizableString m_Name;
        private LocalizableString m_Description;

        public FinancialTemplate(Context context = null) : base(context)
        {
        }

        public FinancialTemplate(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public FinancialTemplate(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new template of the given type, with the empty definition of that type that its edit
        /// models fill (an invoice template holds an InvoiceModelDef...).
        /// </summary>
        public FinancialTemplate(FinancialTemplateType type, Context context = null) : base(context)
        {
            Type = type;
            switch (type)
            {
                case FinancialTemplateType.Invoice: Definition = new InvoiceModelDef(); break;
                case FinancialTemplateType.Statement: Definition = new StatementModelDef(); break;
                case FinancialTemplateType.Receipt: Definition = new ReceiptModelDef(); break;
                case FinancialTemplateType.SupplierPurchase: Definition = new SupplierPurchaseModelDef(); break;
                case FinancialTemplateType.AccountingTransaction: Definition = new AccountTransactionModelDef(); break;
                case FinancialTemplateType.CheckPrint: Definition = new CheckPrintModelDef(); break;
                case FinancialTemplateType.SupplierCredit: Definition = new SupplierCreditModelDef(); break;
            }
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAFinancialTemplate(Context.Storage);
        }

        /// <summary>
        /// Texts edited through the object are written to their string list before it is saved.
        /// </summary>
        public override Status DoSave()
        {
            Status status = m_Name.SaveIfEdited(Context, ListTypeNames.FinancialTemplateName);
            if (status == Status.Success)
                status = m_Description.SaveIfEdited(Context, ListTypeNames.FinancialTemplateDescription);
            return status == Status.Success ? base.DoSave() : status;
        }

        public override string ToString()
        {
            return Name != null ? Name.Value : string.Empty;
        }

        /// <summary>
        /// The offices a transaction made from the template may be booked to.
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> AvailableInfoBureaux
        {
            get { return BTInfoBureau.GetAvailableInfoBureaux(Context); }
        }

        public FinancialTemplateType Type
        {
            get { return (FinancialTemplateType)Convert.ToInt32(Attributes[FinancialTemplateAttributes.Type] ?? 0); }
            set { SetAttribute(FinancialTemplateAttributes.Type, (int)value); }
        }

        /// <summary>
        /// The name, a localizable string of the "financial_model_name" list.
        /// </summary>
        public LocalizableString Name
        {
            get
            {
                if (m_Name == null && Attributes[FinancialTemplateAttributes.Name] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.FinancialTemplateName, Convert.ToInt32(Attributes[FinancialTemplateAttributes.Name]), Context);
                return m_Name;
            }
            set { SetAttribute(FinancialTemplateAttributes.Name, value, ref m_Name); }
        }

        /// <summary>
        /// The description, a localizable string of the "financial_model_description" list.
        /// </summary>
        public LocalizableString Description
        {
            get
            {
                if (m_Description == null && Attributes[FinancialTemplateAttributes.Description] != null)
                    m_Description = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.FinancialTemplateDescription, Convert.ToInt32(Attributes[FinancialTemplateAttributes.Description]), Context);
                return m_Description;
            }
            set { SetAttribute(FinancialTemplateAttributes.Description, value, ref m_Description); }
        }

        /// <summary>
        /// The layout of the document; JSON text read from storage is turned into its object once.
        /// </summary>
        public BaseMetaData Definition
        {
            get
            {
                string text = Attributes[FinancialTemplateAttributes.Definition] as string;
                if (text != null)
                    Attributes[FinancialTemplateAttributes.Definition] = string.IsNullOrWhiteSpace(text) || text == "null" ? null : JsonConvert.DeserializeObject<BaseMetaData>(text, new MetaDataConverter());
                return Attributes[FinancialTemplateAttributes.Definition] as BaseMetaData;
            }
            set { SetAttribute(FinancialTemplateAttributes.Definition, value); }
        }
    }
}

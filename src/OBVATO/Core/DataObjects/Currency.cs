/*
 * Describes a currency through attribute-backed properties that DACurrency reads and writes on
 * Context.Storage. Only the name needs a lookup: its stored id is turned into a LocalizableString
 * on first read and kept in m_Name.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A currency: its ISO code, localized name, symbol, number of decimals and exchange rate.
    /// </summary>
    public class Currency : BusinessObject
    {
        /// <summary>
        /// Cached localized name; it stays null until the first read finds a stored name id.
        /// </summary>
        private LocalizableString m_Name;

        public Currency(Context context = null) : base(context)
        {
        }

        public Currency(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Currency(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DACurrency(Context.Storage);
        }

        public override string ToString()
        {
            // Falls back to an empty string, so ToString never returns null when the ISO code is
            // unset.
            return IsoCode ?? string.Empty;
        }

        public string IsoCode
        {
            // The as cast gives null for a missing or non-string value instead of throwing.
            get { return Attributes[CurrencyAttributes.IsoCode] as string; }
            set { SetAttribute(CurrencyAttributes.IsoCode, value); }
        }

        /// <summary>
        /// The name, a localizable string of the "currency_name" list.
        /// </summary>
        public LocalizableString Name
        {
            get
            {
                // The lookup runs only while m_Name is null and a name id is stored. With no id
                // and nothing assigned, the getter returns null.
                if (m_Name == null && Attributes[CurrencyAttributes.Name] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.CurrencyName, Convert.ToInt32(Attributes[CurrencyAttributes.Name]), Context);
                return m_Name;
            }
            set { SetAttribute(CurrencyAttributes.Name, value, ref m_Name); }
        }

        public string Symbol
        {
            get { return Attributes[CurrencyAttributes.Symbol] as string; }
            set { SetAttribute(CurrencyAttributes.Symbol, value); }
        }

        public int NumberOfDecimal
        {
            // Convert.ToInt32 turns a null value into 0 decimals.
            get { return Convert.ToInt32(Attributes[CurrencyAttributes.NumberOfDecimal]); }
            set { SetAttribute(CurrencyAttributes.NumberOfDecimal, value); }
        }

        /// <summary>
        /// The exchange rate of the currency.
        /// </summary>
        public decimal ChangeRate
        {
            // A null rate reads as 0, because Convert.ToDecimal turns null into 0.
            get { return Convert.ToDecimal(Attributes[CurrencyAttributes.ChangeRate]); }
            set { SetAttribute(CurrencyAttributes.ChangeRate, value); }
        }

        public bool IsActive
        {
            // A null flag reads as false through Convert.ToBoolean.
            get { return Convert.ToBoolean(Attributes[CurrencyAttributes.Active]); }
            set { SetAttribute(CurrencyAttributes.Active, value); }
        }
    }
}

/*
 * Holds a credit limit configuration: price and time limit amounts, price and time blocking
 * amounts, four activity definition ids and four AllMatterRole assignees paired with the
 * Warn/Block and Price/Time cases, and two flags on whether limits apply. Every setter stores the
 * value and notifies only on an actual change. IsUsedCreditLimit decides whether limits are in
 * force. It gives the nullable UseCreditLimit priority and, when that is null, falls back on the
 * obsolete DontUseCreditLimit flag combined with the private IsSet test.
 */
using OBVATO.Utilities;
using Newtonsoft.Json;
using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.MetaData
{
    public class CreditLimitInfo : BaseMetaData
    {
        private bool m_DontUseCreditLimit;
        private bool? m_UseCreditLimit;
        private decimal? m_CreditPriceLimit;
        private decimal? m_CreditTimeLimit;
        private decimal? m_CreditPriceBlocking;
        private decimal? m_CreditTimeBlocking;
        private int? m_WarnPriceActivityDefinitionId;
        private int? m_WarnTimeActivityDefinitionId;
        private int? m_BlockPriceActivityDefinitionId;
        private int? m_BlockTimeActivityDefinitionId;
        private AllMatterRole m_WarnPriceActivityAssignee;
        private AllMatterRole m_WarnTimeActivityAssignee;
        private AllMatterRole m_BlockPriceActivityAssignee;
        private AllMatterRole m_BlockTimeActivityAssignee;

        /// <summary>
        /// True when the obsolete flag is on or any of the four amounts is above zero; a lifted
        /// &gt; on decimal? yields false for null, so null, 0 and negative amounts all count as
        /// unset. JsonIgnore keeps this computed value out of Json.NET output.
        /// </summary>
        [JsonIgnore]
        private bool IsSet
        {
            get
            {
                return DontUseCreditLimit || CreditPriceLimit > 0 || CreditTimeLimit > 0 || CreditPriceBlocking > 0 || CreditTimeBlocking > 0;
            }
        }

        /// <summary>
        /// Still read by IsSet and IsUsedCreditLimit, so it affects the result whenever
        /// UseCreditLimit is null.
        /// </summary>
        [Obsolete]
        public bool DontUseCreditLimit
        {
            get { return m_DontUseCreditLimit; }
            set
            {
                if (value != m_DontUseCreditLimit)
                {
                    m_DontUseCreditLimit = value;
                    NotifyPropertyChanged("DontUseCreditLimit");
                }
            }
        }

        /// <summary>
        /// Three states: true or false decides IsUsedCreditLimit directly, while null defers to the
        /// obsolete flag and the amounts.
        /// </summary>
        public bool? UseCreditLimit
        {
            get { return m_UseCreditLimit; }
            set
            {
                if (value != m_UseCreditLimit)
                {
                    m_UseCreditLimit = value;
                    NotifyPropertyChanged("UseCreditLimit");
                }
            }
        }

        /// <summary>
        /// IsSet treats null and non-positive values as absent, yet setting 0 over null still
        /// notifies, because the lifted != sees them as different.
        /// </summary>
        public decimal? CreditPriceLimit
        {
            get { return m_CreditPriceLimit; }
            set
            {
                if (value != m_CreditPriceLimit)
                {
                    m_CreditPriceLimit = value;
                    NotifyPropertyChanged("CreditPriceLimit");
                }
            }
        }

        public decimal? CreditTimeLimit
        {
            get { return m_CreditTimeLimit; }
            set
            {
                if (value != m_CreditTimeLimit)
                {
                    m_CreditTimeLimit = value;
                    NotifyPropertyChanged("CreditTimeLimit");
                }
            }
        }

        public decimal? CreditPriceBlocking
        {
            get { return m_CreditPriceBlocking; }
            set
            {
                if (value != m_CreditPriceBlocking)
                {
                    m_CreditPriceBlocking = value;
                    NotifyPropertyChanged("CreditPriceBlocking");
                }
            }
        }

        public decimal? CreditTimeBlocking
        {
            get { return m_CreditTimeBlocking; }
            set
            {
                if (value != m_CreditTimeBlocking)
                {
                    m_CreditTimeBlocking = value;
                    NotifyPropertyChanged("CreditTimeBlocking");
                }
            }
        }

        public int? WarnPriceActivityDefinitionId
        {
            get { return m_WarnPriceActivityDefinitionId; }
            set
            {
                if (m_WarnPriceActivityDefinitionId != value)
                {
                    m_WarnPriceActivityDefinitionId = value;
                    NotifyPropertyChanged("WarnPriceActivityDefinitionId");
                }
            }
        }

        public int? WarnTimeActivityDefinitionId
        {
            get { return m_WarnTimeActivityDefinitionId; }
            set
            {
                if (m_WarnTimeActivityDefinitionId != value)
                {
                    m_WarnTimeActivityDefinitionId = value;
                    NotifyPropertyChanged("WarnTimeActivityDefinitionId");
                }
            }
        }

        public int? BlockPriceActivityDefinitionId
        {
            get { return m_BlockPriceActivityDefinitionId; }
            set
            {
                if (m_BlockPriceActivityDefinitionId != value)
                {
                    m_BlockPriceActivityDefinitionId = value;
                    NotifyPropertyChanged("BlockPriceActivityDefinitionId");
                }
            }
        }

        public int? BlockTimeActivityDefinitionId
        {
            get { return m_BlockTimeActivityDefinitionId; }
            set
            {
                if (m_BlockTimeActivityDefinitionId != value)
                {
                    m_BlockTimeActivityDefinitionId = value;
                    NotifyPropertyChanged("BlockTimeActivityDefinitionId");
                }
            }
        }

        public AllMatterRole WarnPriceActivityAssignee
        {
            get
            {
                return m_WarnPriceActivityAssignee;
            }
            set
            {
                // Compared with != before storing, so the notification only follows an assignee
                // value that differs from the stored one.
                if (m_WarnPriceActivityAssignee != value)
                {
                    m_WarnPriceActivityAssignee = value;
                    NotifyPropertyChanged("WarnPriceActivityAssignee");
                }
            }
        }

        public AllMatterRole WarnTimeActivityAssignee
        {
            get
            {
                return m_WarnTimeActivityAssignee;
            }
            set
            {
                if (m_WarnTimeActivityAssignee != value)
                {
                    m_WarnTimeActivityAssignee = value;
                    NotifyPropertyChanged("WarnTimeActivityAssignee");
                }
            }
        }

        public AllMatterRole BlockPriceActivityAssignee
        {
            get
            {
                return m_BlockPriceActivityAssignee;
            }
            set
            {
                if (m_BlockPriceActivityAssignee != value)
                {
                    m_BlockPriceActivityAssignee = value;
                    NotifyPropertyChanged("BlockPriceActivityAssignee");
                }
            }
        }

        public AllMatterRole BlockTimeActivityAssignee
        {
            get
            {
                return m_BlockTimeActivityAssignee;
            }
            set
            {
                if (m_BlockTimeActivityAssignee != value)
                {
                    m_BlockTimeActivityAssignee = value;
                    NotifyPropertyChanged("BlockTimeActivityAssignee");
                }
            }
        }

        /// <summary>
        /// Worked cases with UseCreditLimit null: with all amounts null and the flag false, IsSet
        /// is false, so the result is false. With CreditTimeBlocking 10 and the flag false, the
        /// result is true. With the flag true, IsSet is true, but the final negation returns false.
        /// So the fallback returns true only when the flag is off and at least one amount is
        /// positive.
        /// </summary>
        public bool IsUsedCreditLimit()
        {
            // An explicit value wins even when it contradicts the amounts: UseCreditLimit false
            // with CreditPriceLimit 1000 still returns false.
            if (UseCreditLimit.HasValue)
            {
                return UseCreditLimit.Value;
            }
            else
            {
                // Without this guard, a blank configuration with the flag off would report limits
                // as in use.
                if (!IsSet) return false;

                return !DontUseCreditLimit;
            }
        }
    }

    public class CreditLimitInfoFactory
        : MetaDataFactoryRegister<CreditLimitInfo>
    {
        /// <summary>
        /// The delegate builds an instance with every nullable field null and both flags false, so
        /// IsUsedCreditLimit on it returns false.
        /// </summary>
        public CreditLimitInfoFactory() : base(() => new CreditLimitInfo() ) { }
    }
}

/*
 * Exposes a CreditLimitInfo object as bindable properties: the four warning and blocking amounts,
 * four activity definitions with their assignees, and a switch that turns credit limits on or off.
 * Each setter writes straight through to the wrapped object and raises a change notification only
 * when the value actually differs. Activity definitions are stored as ids and resolved lazily into
 * cached ActivityDefinition objects using the Context. Turning the switch on copies every value
 * from the default info bureau's credit limit, and turning it off resets them. Both paths go
 * through the same public setters, so listeners see each change.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Business.Model
{
    public class CreditLimitInfoModel : JCBaseModel
    {
        /// <summary>
        /// Cached lookups for the four activity ids. Each stays null until its Ref getter resolves
        /// it or its Ref setter assigns it, and each is reset whenever its matching Id setter
        /// changes the id.
        /// </summary>
        private ActivityDefinition m_WarnPriceActivityDefinitionRef = null;
        private ActivityDefinition m_WarnTimeActivityDefinitionRef = null;
        private ActivityDefinition m_BlockPriceActivityDefinitionRef = null;
        private ActivityDefinition m_BlockTimeActivityDefinitionRef = null;

        /// <summary>
        /// Built on the first read of AvailableAssignees and kept for the life of the model.
        /// </summary>
        private List<AllMatterRole> m_AvailableAssignees = null;

        private Context m_Context = null;
        /// <summary>
        /// The wrapped data object. Every property below reads and writes it directly, so edits
        /// made through this model appear on the caller's instance.
        /// </summary>
        private CreditLimitInfo m_CreditLimitInfo = null;

        private bool m_fromInfoBureau = false;


        /// <summary>
        /// The context is used later for activity definition lookups and for finding the default
        /// info bureau; nothing is loaded during construction.
        /// </summary>
        public CreditLimitInfoModel(CreditLimitInfo creditLimitInfo, Context context,bool fromInfoBureau = false)
        {
            m_CreditLimitInfo = creditLimitInfo;
            m_Context = context;
            m_fromInfoBureau = fromInfoBureau;
        }

        #region Public Properties
        [Obsolete]
        public bool DontUseCreditLimit
        {
            // Reads false when there is no wrapped object, and the setter does nothing in that
            // case.
            get { return CreditLimitInfo == null ? false : CreditLimitInfo.DontUseCreditLimit; }
            set
            {
                if (CreditLimitInfo != null && CreditLimitInfo.DontUseCreditLimit != value)
                {
                    CreditLimitInfo.DontUseCreditLimit = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool? UseCreditLimit
        {
            // The getter returns the result of IsUsedCreditLimit(), not the stored nullable value
            // that the setter compares against. With no wrapped object it reads false.
            get { return CreditLimitInfo == null ? false : CreditLimitInfo.IsUsedCreditLimit(); }
            set
            {
                if (CreditLimitInfo != null && CreditLimitInfo.UseCreditLimit != value)
                {
                    CreditLimitInfo.UseCreditLimit = value;
                    NotifyPropertyChanged();

                    // Runs only after a real change. A null value counts as false, so clearing the
                    // switch also clears all limits and activities. Example: going from true to
                    // false sets the four amounts to 0 and the four ids to null.
                    AdjustCreditLimit(CreditLimitInfo.UseCreditLimit ?? false);
                }
            }
        }

        public decimal? CreditPriceBlocking
        {
            get { return CreditLimitInfo == null ? null : CreditLimitInfo.CreditPriceBlocking; }
            set
            {
                // Uses a lifted nullable comparison. 100m and 100.00m compare equal, so writing
                // one over the other raises no notification, while null against 0 counts as a
                // change.
                if (CreditLimitInfo != null && CreditLimitInfo.CreditPriceBlocking != value)
                {
                    CreditLimitInfo.CreditPriceBlocking = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public decimal? CreditPriceLimit
        {
            get { return CreditLimitInfo == null ? null : CreditLimitInfo.CreditPriceLimit; }
            set
            {
                if (CreditLimitInfo != null && CreditLimitInfo.CreditPriceLimit != value)
                {
                    CreditLimitInfo.CreditPriceLimit = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public decimal? CreditTimeBlocking
        {
            get { return CreditLimitInfo == null ? null : CreditLimitInfo.CreditTimeBlocking; }
            set
            {
                if (CreditLimitInfo != null && CreditLimitInfo.CreditTimeBlocking != value)
                {
                    CreditLimitInfo.CreditTimeBlocking = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public decimal? CreditTimeLimit
        {
            get { return CreditLimitInfo == null ? null : CreditLimitInfo.CreditTimeLimit; }
            set
            {
                if (CreditLimitInfo != null && CreditLimitInfo.CreditTimeLimit != value)
                {
                    CreditLimitInfo.CreditTimeLimit = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True when at least one of the four amounts is above zero. A comparison with null yields
        /// false. For example, CreditPriceLimit = 500 with the rest null gives true, while all zero
        /// or null gives false.
        /// </summary>
        private bool IsSet
        {
            get
            {
                var creditlimit = CreditLimitInfo;

                return creditlimit != null &&
                       (creditlimit.CreditPriceBlocking > 0 ||
                       creditlimit.CreditPriceLimit > 0 ||
                       creditlimit.CreditTimeBlocking > 0 ||
                       creditlimit.CreditTimeLimit > 0) ? true : false;
            }
        }

        /// <summary>
        /// Replacing the context does not clear activity definitions already cached; only lookups
        /// made afterwards use the new context.
        /// </summary>
        public Context Context
        {
            get { return m_Context; }
            set
            {
                if (m_Context != value)
                {
                    m_Context = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Fixed by the constructor, with no setter.
        /// </summary>
        public bool FromInfoBureau
        {
            get { return m_fromInfoBureau; }
        }

        /// <summary>
        /// Unlike the amount properties, this and the other activity members read CreditLimitInfo
        /// without a null check, so they need a wrapped object to be present.
        /// </summary>
        public int? WarnPriceActivityDefinitionId
        {
            get { return CreditLimitInfo.WarnPriceActivityDefinitionId; }
            set
            {
                if (CreditLimitInfo.WarnPriceActivityDefinitionId != value)
                {
                    CreditLimitInfo.WarnPriceActivityDefinitionId = value;
                    NotifyPropertyChanged();

                    // Drops the cached definition so the next read of
                    // WarnPriceActivityDefinitionRef resolves the new id. The second notification
                    // tells bound views to re-read that property.
                    m_WarnPriceActivityDefinitionRef = null;
                    NotifyPropertyChanged("WarnPriceActivityDefinitionRef");
                }
            }
        }

        public ActivityDefinition WarnPriceActivityDefinitionRef
        {
            get
            {
                // Resolves only when nothing is cached and the id is positive. A null or zero id
                // returns null without any lookup.
                if (m_WarnPriceActivityDefinitionRef == null && (WarnPriceActivityDefinitionId ?? 0) > 0)
                {
                    m_WarnPriceActivityDefinitionRef = Singleton<ActivityDefinitionCreator>.Instance.Create((int)WarnPriceActivityDefinitionId, Context);

                    // An id that cannot be resolved is cleared through the Id setter. That stops
                    // repeated lookups and raises notifications for both the id and this property
                    // while the getter is still running.
                    if (m_WarnPriceActivityDefinitionRef == null)
                        WarnPriceActivityDefinitionId = null;
                }

                return m_WarnPriceActivityDefinitionRef;
            }
            set
            {
                if (m_WarnPriceActivityDefinitionRef != value)
                {
                    m_WarnPriceActivityDefinitionRef = value;
                    NotifyPropertyChanged();

                    // Writes the id straight to the data object rather than through the Id setter.
                    // This keeps the reference just assigned from being discarded, and no separate
                    // notification for the id is raised.
                    if (m_WarnPriceActivityDefinitionRef != null)
                        CreditLimitInfo.WarnPriceActivityDefinitionId = m_WarnPriceActivityDefinitionRef.Id;
                    else
                        CreditLimitInfo.WarnPriceActivityDefinitionId = null;
                }
            }
        }

        /// <summary>
        /// Plain pass-through; like the other assignee properties it notifies only on a real
        /// change.
        /// </summary>
        public AllMatterRole WarnPriceActivityAssignee
        {
            get { return CreditLimitInfo.WarnPriceActivityAssignee; }
            set
            {
                if (CreditLimitInfo.WarnPriceActivityAssignee != value)
                {
                    CreditLimitInfo.WarnPriceActivityAssignee = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as the price warning id: a change clears the cached time
        /// warning definition and notifies its Ref property.
        /// </summary>
        public int? WarnTimeActivityDefinitionId
        {
            get { return CreditLimitInfo.WarnTimeActivityDefinitionId; }
            set
            {
                if (CreditLimitInfo.WarnTimeActivityDefinitionId != value)
                {
                    CreditLimitInfo.WarnTimeActivityDefinitionId = value;
                    NotifyPropertyChanged();

                    m_WarnTimeActivityDefinitionRef = null;
                    NotifyPropertyChanged("WarnTimeActivityDefinitionRef");
                }
            }
        }

        public ActivityDefinition WarnTimeActivityDefinitionRef
        {
            get
            {
                if (m_WarnTimeActivityDefinitionRef == null && (WarnTimeActivityDefinitionId ?? 0) > 0)
                {
                    m_WarnTimeActivityDefinitionRef = Singleton<ActivityDefinitionCreator>.Instance.Create((int)WarnTimeActivityDefinitionId, Context);

                    if (m_WarnTimeActivityDefinitionRef == null)
                        WarnTimeActivityDefinitionId = null;
                }

                return m_WarnTimeActivityDefinitionRef;
            }
            set
            {
                if (m_WarnTimeActivityDefinitionRef != value)
                {
                    m_WarnTimeActivityDefinitionRef = value;
                    NotifyPropertyChanged();

                    if (m_WarnTimeActivityDefinitionRef != null)
                        CreditLimitInfo.WarnTimeActivityDefinitionId = m_WarnTimeActivityDefinitionRef.Id;
                    else
                        CreditLimitInfo.WarnTimeActivityDefinitionId = null;
                }
            }
        }

        public AllMatterRole WarnTimeActivityAssignee
        {
            get { return CreditLimitInfo.WarnTimeActivityAssignee; }
            set
            {
                if (CreditLimitInfo.WarnTimeActivityAssignee != value)
                {
                    CreditLimitInfo.WarnTimeActivityAssignee = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Follows the same clear-and-notify rule. AdjustCreditLimit writes through this setter, so
        /// a copied id discards any stale cached definition.
        /// </summary>
        public int? BlockPriceActivityDefinitionId
        {
            get { return CreditLimitInfo.BlockPriceActivityDefinitionId; }
            set
            {
                if (CreditLimitInfo.BlockPriceActivityDefinitionId != value)
                {
                    CreditLimitInfo.BlockPriceActivityDefinitionId = value;
                    NotifyPropertyChanged();

                    m_BlockPriceActivityDefinitionRef = null;
                    NotifyPropertyChanged("BlockPriceActivityDefinitionRef");
                }
            }
        }

        public ActivityDefinition BlockPriceActivityDefinitionRef
        {
            get
            {
                if (m_BlockPriceActivityDefinitionRef == null && (BlockPriceActivityDefinitionId ?? 0) > 0)
                {
                    m_BlockPriceActivityDefinitionRef = Singleton<ActivityDefinitionCreator>.Instance.Create((int)BlockPriceActivityDefinitionId, Context);

                    if (m_BlockPriceActivityDefinitionRef == null)
                        BlockPriceActivityDefinitionId = null;
                }

                return m_BlockPriceActivityDefinitionRef;
            }
            set
            {
                if (m_BlockPriceActivityDefinitionRef != value)
                {
                    m_BlockPriceActivityDefinitionRef = value;
                    NotifyPropertyChanged();

                    if (m_BlockPriceActivityDefinitionRef != null)
                        CreditLimitInfo.BlockPriceActivityDefinitionId = m_BlockPriceActivityDefinitionRef.Id;
                    else
                        CreditLimitInfo.BlockPriceActivityDefinitionId = null;
                }
            }
        }

        /// <summary>
        /// AdjustCreditLimit either copies this assignee from the bureau or resets it to NoRole.
        /// NoRole is also one of the two entries in AvailableAssignees.
        /// </summary>
        public AllMatterRole BlockPriceActivityAssignee
        {
            get { return CreditLimitInfo.BlockPriceActivityAssignee; }
            set
            {
                if (CreditLimitInfo.BlockPriceActivityAssignee != value)
                {
                    CreditLimitInfo.BlockPriceActivityAssignee = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int? BlockTimeActivityDefinitionId
        {
            get { return CreditLimitInfo.BlockTimeActivityDefinitionId; }
            set
            {
                if (CreditLimitInfo.BlockTimeActivityDefinitionId != value)
                {
                    CreditLimitInfo.BlockTimeActivityDefinitionId = value;
                    NotifyPropertyChanged();

                    m_BlockTimeActivityDefinitionRef = null;
                    NotifyPropertyChanged("BlockTimeActivityDefinitionRef");
                }
            }
        }

        public ActivityDefinition BlockTimeActivityDefinitionRef
        {
            get
            {
                if (m_BlockTimeActivityDefinitionRef == null && (BlockTimeActivityDefinitionId ?? 0) > 0)
                {
                    // Uses the Context current at the first read. The result stays cached until
                    // the block time id changes or a new reference is assigned.
                    m_BlockTimeActivityDefinitionRef = Singleton<ActivityDefinitionCreator>.Instance.Create((int)BlockTimeActivityDefinitionId, Context);

                    if (m_BlockTimeActivityDefinitionRef == null)
                        BlockTimeActivityDefinitionId = null;
                }

                return m_BlockTimeActivityDefinitionRef;
            }
            set
            {
                if (m_BlockTimeActivityDefinitionRef != value)
                {
                    m_BlockTimeActivityDefinitionRef = value;
                    NotifyPropertyChanged();

                    if (m_BlockTimeActivityDefinitionRef != null)
                        CreditLimitInfo.BlockTimeActivityDefinitionId = m_BlockTimeActivityDefinitionRef.Id;
                    else
                        CreditLimitInfo.BlockTimeActivityDefinitionId = null;
                }
            }
        }

        public AllMatterRole BlockTimeActivityAssignee
        {
            get { return CreditLimitInfo.BlockTimeActivityAssignee; }
            set
            {
                if (CreditLimitInfo.BlockTimeActivityAssignee != value)
                {
                    CreditLimitInfo.BlockTimeActivityAssignee = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Offers exactly two roles, Authorized and NoRole, in that order. The same list instance
        /// is returned on every read, so a change a caller makes to it is seen by every later
        /// reader.
        /// </summary>
        public List<AllMatterRole> AvailableAssignees
        {
            get
            {
                if (m_AvailableAssignees == null)
                {
                    m_AvailableAssignees = new List<AllMatterRole>();
                    m_AvailableAssignees.Add(AllMatterRole.Authorized);
                    m_AvailableAssignees.Add(AllMatterRole.NoRole);
                }

                return m_AvailableAssignees;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// ajuste la limite de crédit selon la valeur de useCreditLimit passé en paramètre
        /// </summary>
        private void AdjustCreditLimit(bool useCreditLimit)
        {
            if (useCreditLimit)
            {
                // Looks up the default info bureau for the current context. If none exists, the
                // method returns and leaves every current value as it is, even though the switch
                // itself has already changed.
                var creditLimit = BTInfoBureau.GetDefaultInfoBureau(Context);

                if (creditLimit == null)
                {
                    return;
                }

                // Refresh runs before any value is read, so the copy reflects the bureau's state
                // after that call.
                creditLimit.Refresh();
                // Copies through the public setters rather than the data object. Each differing
                // value raises its notification and each id change drops its cached definition,
                // while equal values are skipped without notification.
                this.CreditPriceBlocking = creditLimit.InfoBureauMetaData.CreditLimitInfo.CreditPriceBlocking;
                this.CreditPriceLimit = creditLimit.InfoBureauMetaData.CreditLimitInfo.CreditPriceLimit;
                this.CreditTimeBlocking = creditLimit.InfoBureauMetaData.CreditLimitInfo.CreditTimeBlocking;
                this.CreditTimeLimit = creditLimit.InfoBureauMetaData.CreditLimitInfo.CreditTimeLimit;
                this.WarnPriceActivityDefinitionId = creditLimit.InfoBureauMetaData.CreditLimitInfo.WarnPriceActivityDefinitionId;
                this.WarnPriceActivityAssignee = creditLimit.InfoBureauMetaData.CreditLimitInfo.WarnPriceActivityAssignee;
                this.WarnTimeActivityDefinitionId = creditLimit.InfoBureauMetaData.CreditLimitInfo.WarnTimeActivityDefinitionId;
                this.WarnTimeActivityAssignee = creditLimit.InfoBureauMetaData.CreditLimitInfo.WarnTimeActivityAssignee;
                this.BlockPriceActivityDefinitionId = creditLimit.InfoBureauMetaData.CreditLimitInfo.BlockPriceActivityDefinitionId;
                this.BlockPriceActivityAssignee = creditLimit.InfoBureauMetaData.CreditLimitInfo.BlockPriceActivityAssignee;
                this.BlockTimeActivityDefinitionId = creditLimit.InfoBureauMetaData.CreditLimitInfo.BlockTimeActivityDefinitionId;
                this.BlockTimeActivityAssignee = creditLimit.InfoBureauMetaData.CreditLimitInfo.BlockTimeActivityAssignee;
            }
            else
            {
                // default(decimal) is 0, so the amounts become 0 rather than null, and IsSet then
                // reads false because no amount is above zero. Ids become null and every assignee
                // becomes NoRole.
                this.CreditPriceBlocking = default(decimal);
                this.CreditPriceLimit = default(decimal);
                this.CreditTimeBlocking = default(decimal);
                this.CreditTimeLimit = default(decimal);
                this.WarnPriceActivityDefinitionId = null;
                this.WarnPriceActivityAssignee = AllMatterRole.NoRole;
                this.WarnTimeActivityDefinitionId = null;
                this.WarnTimeActivityAssignee = AllMatterRole.NoRole;
                this.BlockPriceActivityDefinitionId = null;
                this.BlockPriceActivityAssignee = AllMatterRole.NoRole;
                this.BlockTimeActivityDefinitionId = null;
                this.BlockTimeActivityAssignee = AllMatterRole.NoRole;
            }
        }
        #endregion

        /// <summary>
        /// Visible within the assembly. With no setter, the wrapped instance always stays the one
        /// passed to the constructor.
        /// </summary>
        internal CreditLimitInfo CreditLimitInfo
        {
            get { return m_CreditLimitInfo; }
        }
    }
}

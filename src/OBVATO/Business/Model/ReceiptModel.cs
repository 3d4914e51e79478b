/*
 * Wraps a ReceiptInfo held in a MetaData record as a bindable receipt model. Each property setter
 * writes straight into ReceiptInfo and raises a change notification only when the value really
 * changes. A receipt stays editable until it has a number, which Save draws from a numbering
 * expression inside a storage transaction just before persisting. The Kind and Reason lists come
 * from a classification chosen by IsRefundReceipt: the Kind list is built once, while the Reason
 * list is rebuilt after every Kind change. Setting EmittedById also fills EmittedBy with the
 * actor's name.
 */
using System;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using System.Linq;
using OBVATO.Core.BusinessTools;
using System.Collections.ObjectModel;
using OBVATO.Core.BusinessRules.Rules.Ledger;
using OBVATO.Core.Storage;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Security;
using OBVATO.Classes;

namespace OBVATO.Business.Model
{
    public class ReceiptModel : BusinessObjectModel
    {
        #region Default constructors

        //----------------------------------
        public ReceiptModel(MetaData metadata, Context context) :
            base(metadata)
        {
            // Precondition: the metadata's object must be a ReceiptInfo; any other type leaves
            // m_ReceiptInfo null, and the next line dereferences it.
            m_ReceiptInfo = metadata.MetaDataObject as ReceiptInfo;
            // A receipt with neither a number nor an emitter is treated as new. The current user's
            // actor becomes the emitter, and the EmittedById setter then gives EmittedBy that
            // actor's name. ForceHasChanged marks the data as changed even if the user edits
            // nothing else.
            if (string.IsNullOrEmpty(m_ReceiptInfo.Number) && string.IsNullOrEmpty(EmittedBy)) {
                EmittedById = context.GetCurrentUserActorId();
                this.Data.Tracker.ForceHasChanged();
            }
            m_Context = context;
        }

        #endregion

        #region Public methods and properties


        //----------------------------------
        public virtual void SyncWithTransaction()
        {
        }

        //----------------------------------
        public override Status Save()
        {
            // Returns Fail when there is no data and Invalid when IsValid rejects it. Otherwise
            // the status comes from the transaction callback, that is, from Data.Save.
            if (Data != null) {
                if (IsValid()) {
                    return Context.Storage.Transaction(() =>
                    {
                     // A number is drawn only for a receipt that has none, so a numbered receipt
                     // keeps its number on later saves. The draw runs in the same storage
                     // transaction as the save, using ReceiptNumberExpression, which falls back to
                     // "LedgerReceipt".
                     if (string.IsNullOrEmpty(ReceiptInfo.Number))
                      ReceiptInfo.Number = BTNumberExpression.Get(ReceiptNumberExpression, Context).GetNextNumber();
                     return Data.Save();
                    });
                }
                else
                    return Status.Invalid;
            }
            return Status.Fail;
        }

        //----------------------------------
        public virtual bool CanProduceReceiptNow
        {
            // Subclasses can override this to withhold receipt production, which makes
            // PrintReceiptLabel return an empty string.
            get { return true; }
        }

        public bool CanEdit
        {
            // True only while the receipt has no number; Save assigns one before persisting, so
            // callers that check this treat a numbered receipt as read-only.
            get { return String.IsNullOrEmpty(ReceiptInfo.Number); }
        }
        
        //----------------------------------
        public DateTime ReceiptDate
        {
            get { return ReceiptInfo.Date; }
            set {
                if (ReceiptInfo.Date != value) {
                    ReceiptInfo.Date = value;
                    NotifyPropertyChanged(nameof(ReceiptDate));
                }
            }
        }

        public string Comments
        {
            get { return ReceiptInfo.Comments; }
            set {
                if (ReceiptInfo.Comments != value) {
                    ReceiptInfo.Comments = value;
                    NotifyPropertyChanged(nameof(Comments));
                }
            }
        }
        public int EmittedById
        {
            get { return ReceiptInfo.EmittedById; }
            set {
                if (ReceiptInfo.EmittedById != value) {
                    ReceiptInfo.EmittedById = value;
                    NotifyPropertyChanged(nameof(EmittedById));
                    // Only a positive id triggers a name lookup. Zero or a negative id is stored
                    // but leaves EmittedBy unchanged, as does an id for which no actor is created.
                    if (value > 0) {
                        var actor = Singleton<ActorCreator>.Instance.Create(value, Context);
                        if (actor != null) {
                            // A physical actor is shown as first name, a space and last name; any
                            // other actor uses its DisplayName.
                            if (actor is PhysicalActor) {
                                EmittedBy = actor.CastTo<PhysicalActor>().FirstName + " " + actor.CastTo<PhysicalActor>().LastName;
                            }
                            else {
                                EmittedBy = actor.DisplayName;
                            }
                        }
                    }
                }
            }
        }

        //----------------------------------
        public string EmittedBy
        {
            get { return ReceiptInfo.EmittedBy; }
            set {
                if (ReceiptInfo.EmittedBy != value) {
                    ReceiptInfo.EmittedBy = value;
                    NotifyPropertyChanged(nameof(EmittedBy));
                }
            }
        }

        //----------------------------------
        public string ReceiptTo
        {
            get { return ReceiptInfo.ReceiptTo; }
            set {
                if (ReceiptInfo.ReceiptTo != value) {
                    ReceiptInfo.ReceiptTo = value;
                    NotifyPropertyChanged(nameof(ReceiptTo));
                }
            }
        }

        //----------------------------------
        public int LinkedToTransId
        {
            get
            {
                // The id comes from the MetaData record behind Data, not from ReceiptInfo; if Data
                // is not a MetaData the cast yields null.
                return (Data as MetaData).ObjectId;
            }
        }

        //----------------------------------
        public decimal Amount
        {
            get { return ReceiptInfo.Amount; }
            set
            {
                if (ReceiptInfo.Amount != value)
                {
                    ReceiptInfo.Amount = value;
                    NotifyPropertyChanged(nameof(Amount));
                }
            }
        }

        //----------------------------------
        public ObservableCollection<string> AvailableKinds
        {
            get
            {
                // Built on first read and cached for the model's lifetime; with no classification
                // the list stays empty. Each entry is the Value of a top-level classification item
                // as text, the same form that Kind stores.
                if (m_AvailableKinds == null)
                {
                    m_AvailableKinds = new ObservableCollection<string>();
                    if (ReceiptClassification != null)
                    {
                        foreach (var kind in ReceiptClassification.Items)
                        {
                            m_AvailableKinds.Add(kind.Value.ToString());
                        }
                    }
                }
                return m_AvailableKinds;
            }
        }

        //----------------------------------
        public string Kind
        {
            get { return ReceiptInfo.Kind; }
            set
            {
                if (ReceiptInfo.Kind != value)
                {
                    ReceiptInfo.Kind = value;
                    NotifyPropertyChanged(nameof(Kind));
                    // Clearing the cached reasons raises the AvailableReasons notification, and
                    // the next read rebuilds the list for the new Kind. Reason itself is not
                    // cleared.
                    AvailableReasons = null;
                }
            }
        }

        //----------------------------------
        public string Reason
        {
            get { return ReceiptInfo.Reason; }
            set
            {
                if (ReceiptInfo.Reason != value)
                {
                    ReceiptInfo.Reason = value;
                    NotifyPropertyChanged(nameof(Reason));
                }
            }
        }

        //----------------------------------
        public ObservableCollection<string> AvailableReasons
        {
            get
            {
                if (m_AvailableReasons == null)
                {
                    m_AvailableReasons = new ObservableCollection<string>();
                    if (ReceiptClassification != null)
                    {
                        // Picks the top-level item whose Value text equals Kind. No match, for
                        // example an empty Kind, gives an empty list. Only children that are
                        // ClassificationItem instances are offered as reasons.
                        var parentItem = ReceiptClassification.Items.FirstOrDefault(x => x.Value.ToString() == Kind);
                        if (parentItem != null)
                        {
                            foreach (var item in parentItem.Children.OfType<ClassificationItem>())
                            {
                                m_AvailableReasons.Add(item.Value.ToString());
                            }
                        }
                    }
                }
                return m_AvailableReasons;
            }
            set
            {
                if (m_AvailableReasons != value)
                {
                    m_AvailableReasons = value;
                    NotifyPropertyChanged(nameof(AvailableReasons));
                }
            }
        }

        //----------------------------------
        private ClassificationDef ReceiptClassification
        {
            get
            {
                if (m_ReceiptClassification == null)
                {
                    // Refund receipts and payment receipts use different classification systems.
                    // The result is cached on first use, so IsRefundReceipt has to stay constant
                    // afterwards for both lists to match it.
                    m_ReceiptClassification = BTClassification.GetClassificationDef(Context,
                        IsRefundReceipt ? ClassificationSystemIds.ReceiptOnRefund : ClassificationSystemIds.ReceiptOnPayment);
                }
                return m_ReceiptClassification;
            }
        }

        //--------------------------------------------------
        public virtual bool IsRefundReceipt
        {
            // Subclasses override this to make ReceiptClassification load the refund
            // classification instead of the payment one.
            get { return false; }
        }

        //----------------------------------
        public bool ProduceReceiptOnSave
        {
            get { return m_ProduceReceiptOnSave; }
            set
            {
                if (m_ProduceReceiptOnSave != value)
                {
                    m_ProduceReceiptOnSave = value;
                    NotifyPropertyChanged(nameof(ProduceReceiptOnSave));
                }
            }
        }

        //----------------------------------
        public string PrintReceiptLabel
        {
            get
            {
                // Three outcomes: an empty string when no receipt can be produced now, the create
                // message for an unnumbered receipt, and otherwise ReceiptNoMsg followed by the
                // number.
                if (CanProduceReceiptNow)
                {
                    if (string.IsNullOrEmpty(ReceiptInfo.Number))
                    {
                        return ModelStrings.CreateReceiptMsg;
                    }
                    else
                    {
                        return ModelStrings.ReceiptNoMsg + ReceiptInfo.Number;
                    }
                }
                else return "";
            }
        }

        internal ReceiptInfo ReceiptInfo { get { return m_ReceiptInfo; } }

        #endregion

        protected string ReceiptNumberExpression {
            get {
                // An unset or empty expression falls back to "LedgerReceipt"; subclasses can set
                // another expression for Save to number from.
                return String.IsNullOrEmpty(m_ReceiptNumberExpression) ? "LedgerReceipt" : m_ReceiptNumberExpression;
            }
            set {
                m_ReceiptNumberExpression = value;
            }
        }

        #region private members

        // We need to hold a reference to the collection in order to keep the XAML combobox
        // synchronised AND to raise NotifyPropertyChanged in case we implement the control knowing
        // a renewal of the collection content.
        private ObservableCollection<string> m_AvailableKinds;
        private ObservableCollection<string> m_AvailableReasons;

        private ClassificationDef m_ReceiptClassification;
        private bool m_ProduceReceiptOnSave;

        private ReceiptInfo m_ReceiptInfo;

        private string m_ReceiptNumberExpression;
        private Context m_Context;

        #endregion
    }
}

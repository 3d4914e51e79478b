/*
 * Lists a corporation's bank records sorted by bank name and keeps them in step with edits to the
 * actors they point to. AttachCollection adds the sort and subscribes to the shared data-object
 * notifier, and DetachCollection unsubscribes, so the two calls must be paired. New records either
 * copy the bank of a given record or come from an actor picker.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class JCBankInfoCollectionModel: JCLifetimeCollectionView<BankInfo>
    {
        #region constructor

        public JCBankInfoCollectionModel(IList collection, bool showSaveCancel = false) : base(collection, showSaveCancel)
        { 
        }

        #endregion

        /// <summary>
        /// Null when the underlying collection is not a BankInfoCollection; the change handler
        /// checks for this, but CreateNewItem reads its Parent without a check.
        /// </summary>
        protected BankInfoCollection BankInfos
        {
            get { return this.Collection as BankInfoCollection; }
        }

        #region IModel

        public override string Name
        {
            get { return Core.UI.UIStrings.MenuBanks; }
        }
       
        public override void AttachCollection()
        {
            base.AttachCollection();

            if (CollectionView != null)
            {
                CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Bank.DisplayName", System.ComponentModel.ListSortDirection.Ascending));
            }

            DataObjectNotifier.AddHandler(this.DataObjectNotifier_BankInfoChanged);
        }

        public override void DetachCollection()
        {
            base.DetachCollection();

            DataObjectNotifier.RemoveHandler(this.DataObjectNotifier_BankInfoChanged);
        }

        void DataObjectNotifier_BankInfoChanged(object sender, DataObjectChangedEventArgs e)
        {
            //Handle the change of the actor
            if (e.Data is Actor && this.BankInfos != null)
            {
                // Set once any record matched, so the view is refreshed a single time after the
                // loop rather than once per record.
                bool needsFreshing = false;
                // A record matches when the changed actor is its bank or its contact, e.g. an
                // actor with Id 7 matches a record whose Bank.Id or ContactId is 7.
                var infoWithBank = this.BankInfos.Where(x => x.Bank.Id == e.Data.Id || x.ContactId == e.Data.Id);
                foreach (var bankInfo in infoWithBank)
                {
                    bankInfo.Bank.Refresh();

                    if (bankInfo.Sucursal != null)
                    {
                        // The branch is kept only if the reloaded bank still lists an address with
                        // the same Id; otherwise the link is cleared.
                        if (bankInfo.Bank.Addresses.Any(x => x.Id == bankInfo.Sucursal.Id))
                        {
                            bankInfo.Sucursal.Refresh();
                        }
                        else
                        {
                            bankInfo.Sucursal = null;
                        }                        
                    }

                    if (bankInfo.Contact != null)
                    {
                        bankInfo.Contact.Refresh();
                    }

                    needsFreshing = true;
                }

                if (needsFreshing && CollectionView != null)
                {
                    this.CollectionView.Refresh();
                }
            }
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            BankInfo item = parameter as BankInfo;
            if (item != null)
            {
                Context context = this.Context;
                // The dialog edits a newly loaded actor built from the bank's Id in the model's
                // context, not the record's own Bank object.
                MoralActor actor = new MoralActor(item.Bank.Id, context);
                actor.Load();

                JCEditActorModel m = new JCEditActorModel(actor, false);
                m.ShowDialog();
                m.Data = null;
            }
        }

        protected override object CreateNewItem(object parameter)
        {
            if (parameter != null && parameter is BankInfo)
            {
                Actor source = ((BankInfo)parameter).Bank;
                BankInfo bankInfo = new BankInfo(Context) { Bank = source, Corporation = this.BankInfos.Parent as CorporationInfo, };
                // For a corporation not yet saved, IsDirty is reset and set again so the last
                // assignment always goes from false to true.
                if (bankInfo.Corporation != null && bankInfo.Corporation.IsNew)
                {
                    bankInfo.Corporation.IsDirty = false;
                    bankInfo.Corporation.IsDirty = true;
                }
                return bankInfo;
            }

            // Only moral actors with the bank system role are offered; a cancelled pick, a
            // non-moral actor or a bank already in the list each yield null.
            Actor newActor = ActorHelper.SelectActor(Context, ActorMenuType.MoralActor, string.Format("{0}:{1}", "systemroles", ActorPropIds.Bank));
            if (newActor != null && newActor is MoralActor)
            {
                if (!BankInfos.Any(x => x.Bank.Id == newActor.Id))
                {
                    return new BankInfo(Context) { Bank = newActor, Corporation = this.BankInfos.Parent as CorporationInfo, };
                }
            }
            return null;
        }

        #endregion
    }
}

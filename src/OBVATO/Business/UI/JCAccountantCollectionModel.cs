/*
 * Shows a corporation's accountants in a WPF collection view, grouped by firm, and keeps them
 * current when actors change. AttachCollection sets the grouping and a two-level sort, then
 * registers a handler with the data object notifier; DetachCollection removes that handler, so the
 * two are meant to be called in pairs. CreateNewItem either adds another contact under the firm of
 * an existing accountant, or lets the user pick an actor, marks it as an accounting firm or
 * accountant, saves it, and wraps it in a new Accountant tied to the parent corporation. The
 * change handler refreshes the matching actors and then the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.UI;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.HTMLCommunHandler;
using OBVATO.ESCCRAC.UI;
using OBVATO.Core.BusinessTools;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows;
using OBVATO.Core.Conflict;
using OBVATO.Core.Conflict.Models;
using System.Collections;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class JCAccountantCollectionModel : JCLifetimeCollectionView<Accountant>
    {
        public JCAccountantCollectionModel(IList collection, bool showSaveCancel = false) : base(collection, showSaveCancel)
        {
        }

        public override string Name
        {
            get
            {
                return OBVATO.Core.UI.UIStrings.MenuAccountants;
            }
        }

        public override void AttachCollection()
        {
            base.AttachCollection();
            // The view may be null here; the notifier handler below is registered either way.
            if(CollectionView != null)
            {
                // DeferRefresh holds back rebuilding until the using block ends, so adding the
                // grouping and the custom sort costs one refresh instead of one per change.
                using (CollectionView.DeferRefresh())
                {
                    // Grouping and the first sort key both use the firm's display name, so each
                    // group is one firm and groups appear in name order; within a group, rows are
                    // ordered by contact name. The cast requires the view to be a
                    // ListCollectionView.
                    CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("AccountantFirm.DisplayName"));
                    ((ListCollectionView)CollectionView).CustomSort = new ComparerWithMultipleComparers(new System.Collections.IComparer[] { new ComparerWithConverter(null, ListSortDirection.Ascending, "AccountantFirm.DisplayName", true),
                        new ComparerWithConverter(null, ListSortDirection.Ascending, "Contact.DisplayName") });
                }
            }
            DataObjectNotifier.AddHandler(new EventHandler<DataObjectChangedEventArgs>(DataObjectNotifier_AccountantChanged));
        }

        public override void DetachCollection()
        {
            base.DetachCollection();
            DataObjectNotifier.RemoveHandler(new EventHandler<DataObjectChangedEventArgs>(DataObjectNotifier_AccountantChanged));
        }

        protected override object CreateNewItem(object parameter)
        {
            // An Accountant parameter acts as a template: the new row reuses its firm, which lets
            // the user add another contact to an existing firm group.
            if (parameter != null && parameter is Accountant)
            {
                Actor accountantFirm = (parameter as Accountant).AccountantFirm;
                // Corporation is null when the collection's parent is not a CorporationInfo.
                Accountant accountant = new Accountant(this.Context) { AccountantFirm = accountantFirm, Corporation = (this.Collection as AccountantCollection).Parent as CorporationInfo };
                if( accountant.Corporation != null && accountant.Corporation.IsNew)
                {
                    // Clearing IsDirty and then setting it again makes the last assignment a
                    // change from false to true even if the unsaved corporation was already dirty.
                    accountant.Corporation.IsDirty = false;
                    accountant.Corporation.IsDirty = true;
                }
                return accountant;
            }
            
            // With no template, the user chooses any kind of actor; a null result means nothing
            // was chosen, and the method returns null.
            Actor actor = ActorHelper.SelectActor(Context, ActorMenuType.All, null, null);
            if (actor != null)
            {
                if (actor is MoralActor)
                {
                    
                    MoralActor moralActor = actor as MoralActor;
                    JCEditActorModel editActorModel = new JCEditActorModel(moralActor, false, null, true);
                    // Finds the actor property whose definition id is the accounting-firm flag and
                    // sets it; if the property is absent, the actor is saved without the flag.
                    BusinessObjectProperty property = editActorModel.PropertiesModel.CombinedCollection.FirstOrDefault(x => x.Definition.SystemId == (int)ActorPropIds.AccountingFirm);
                    if (property != null)
                    {
                        property.Value = true;
                    }
                    // The actor is saved before the Accountant is built, so the link points to an
                    // actor that already carries its flag.
                    editActorModel.SaveCommand.Execute(null);

                    Accountant accountant = new Accountant(this.Context) { AccountantFirm = moralActor, Corporation = (this.Collection as AccountantCollection).Parent as CorporationInfo };
                    return accountant;
                }
                else if (actor is PhysicalActor)
                {
                    PhysicalActor physicalActor = actor as PhysicalActor;
                    JCEditActorModel editActorModel = new JCEditActorModel(physicalActor, false, null, true);
                    BusinessObjectProperty property = editActorModel.PropertiesModel.CombinedCollection.FirstOrDefault(x => x.Definition.SystemId == (int)ActorPropIds.Accountant);
                    if (property != null)
                    {
                        property.Value = true;
                    }
                    editActorModel.SaveCommand.Execute(null);

                    // A physical actor becomes the contact with no firm, so this row falls into
                    // the group with an empty firm name.
                    Accountant accountant = new Accountant(this.Context) { AccountantFirm = null, Contact = physicalActor, Corporation = (this.Collection as AccountantCollection).Parent as CorporationInfo };
                    return accountant;
                }
            }

            // Reached when the selection was cancelled or the actor is neither moral nor physical.
            return null;
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            // Adding is allowed with no parameter or any non-Accountant parameter; an Accountant
            // template must have a firm, since CreateNewItem copies it. For example, a row for a
            // physical accountant with no firm disables adding from that row.
            return parameter == null || !(parameter is Accountant) || (parameter as Accountant).AccountantFirm != null;
        }

        protected AccountantCollection Accountants
        {
            get
            {
                return this.Collection as AccountantCollection;
            }
        }




        #region Event handling

        /// <summary>
        /// Runs for every data object change but acts only on actors: each accountant whose firm id
        /// or contact id equals the changed object's id has its actors reloaded. The view is
        /// refreshed once, and only if at least one accountant matched, so that changed names move
        /// rows into the right group and order.
        /// </summary>
        private void DataObjectNotifier_AccountantChanged(object sender, OBVATO.Core.DataObjects.DataObjectChangedEventArgs e)
        {
            if (e.Data is OBVATO.Core.DataObjects.Actor && this.Accountants != null)
            {
                bool refresh = false;
                foreach(var accountant in this.Accountants.Where( x => (x.AccountantFirmId == e.Data.Id || x.ContactId == e.Data.Id)))
                {
                    if (accountant.AccountantFirm != null)
                    {
                        accountant.AccountantFirm.Refresh();
                    }
                    if (accountant.Contact != null)
                    {
                        accountant.Contact.Refresh();
                    }
                    refresh = true;
                }
                if (refresh && this.CollectionView != null)
                {
                    CollectionView.Refresh();
                }
            }
        }

        #endregion
    }
}

/*
 * Drives a grid of the contacts attached to an actor, on top of a lifetime collection view of
 * Contact. The constructor declares the columns and command buttons. AttachCollection groups the
 * view by Actor and subscribes to the ContactCollection's Changed event, and DetachCollection
 * unsubscribes, so the two are meant to be called in pairs. Adding creates ranked Contacts from
 * chosen actors, or first offers to save a new parent. Opening a contact edits its actor and, when
 * the edit yields a different actor, repoints every contact that shared the old one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using static OBVATO.Utilities.Extensions.ObjectExtension;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Extensions;
using OBVATO.Core.UI.Referentials;

using System.Data;

using System.Windows;
using System.Windows.Data;

namespace OBVATO.Business.UI
{
    public class JCContactCollectionModel : JCLifetimeCollectionView<Contact>
    {
        /// <summary>
        /// parentModel is optional; when it is null, adding never offers to save a parent first.
        /// </summary>
        public JCContactCollectionModel(IList collection, IJCBusinessObjectModel parentModel = null, bool showSaveCancel = false) 
            :base(collection, showSaveCancel) 
        {
            m_ParentModel = parentModel;
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ContactName, "Actor.DisplayName") { Width = 150, IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCStringListColumnDefinition(UIStrings.ContactRole, "Role", "contact_role", string.Empty) { Width = 150, ValidateOnError = true });

            ColumnDefinitions.Add(new JCArrayColumnDefinition(UIStrings.PhoneTitle, "Actor.Phones") { Width = s_PhoneNumberWidth, IsSortable = true });
            // This Start column is bound to be visible only while HideEndedItems is true; the next
            // Start column and the End column use the inverse converter, so they show only while
            // it is false.
            ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.ContactStartDate, "Start", Context) { Width = 0, ColumnVisibilityBinding = "HideEndedItems", VisibilityConverter = new JCBooleanToVisibilityConverter() });
            ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.ContactStartDate, "Start", Context) { Width = s_DateWidth, ColumnVisibilityBinding = "HideEndedItems", VisibilityConverter = new JCInverseBooleanToVisibilityConverter() });
            ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.ContactEndDate, "End", Context) { Width = 0, ColumnVisibilityBinding = "HideEndedItems", VisibilityConverter = new JCInverseBooleanToVisibilityConverter() });

            AddStopCommandColumn(UIStrings.TxtSetEndDateCmd);
            AddRemoveItemCommand();
            AddHideToggleButton();
        }

        ~JCContactCollectionModel()
        {
        }

        public override String Name
        {
            get
            {
                return UIStrings.ContactsTitle;
            }
        }

        public List<Contact> DistinctContactCollection
        {
            get
            {
                // Contacts whose End is today or earlier are dropped first, then one contact is
                // kept per ActorId, the first in collection order; e.g. for actor A with one
                // contact ended yesterday and one open-ended, only the open-ended one remains.
                return Contacts.Where(x => x.End == null || x.End > DateTime.Today).GroupBy(x=>x.ActorId).Select(group => group.First()).ToList();
            }
        }

        public override void  AttachCollection()
        {
            base.AttachCollection();
            if (CollectionView != null)
            {
                // Deferring the refresh makes adding the group description cause a single view
                // refresh rather than an immediate regroup.
                using (CollectionView.DeferRefresh())
                {
                    CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Actor"));
                }
            }

            if (Contacts != null)
            {
                // Removal in DetachCollection works with a fresh delegate because delegates to the
                // same target and method compare equal.
                Contacts.Changed += new EventHandler(Contacts_Changed);
            }
        }

        public override void DetachCollection()
        {
            base.DetachCollection();

            if (Contacts != null)
            {
                Contacts.Changed -= new EventHandler(Contacts_Changed);
            }
        }

        protected override void ExecuteAddItem(object parameter)
        {
            // When the parent is still new, no contact is added in this call even if the save
            // runs; the user has to add again afterwards.
            if (m_ParentModel != null && m_ParentModel.BusinessObjectData != null && m_ParentModel.BusinessObjectData.IsNew)
            {
                if (JCMsgBox.ShowYesNo(UIStrings.TxtSaveActorBeforeAddingContact) == MessageBoxResult.Yes)
                {
                    m_ParentModel.SaveCommand.Execute(false);
                }
            }
            else
            {
                // A Contact parameter supplies only its Actor, so the result is a second, new
                // contact for that same actor.
                if (parameter != null && parameter is Contact)
                {
                    Actor actor = ((Contact)parameter).Actor;
                    AddContactFromActor(actor);
                }
                else
                {
                    // Each selected actor gets its own contact; an empty selection adds nothing.
                    ActorCollection actors = ActorHelper.SelectActors(Context, ActorMenuType.All);
                    if (actors.Count > 0)
                    {
                        foreach (Actor actor in actors)
                        {
                            AddContactFromActor(actor);
                        }
                    }
                }
            }
        }

        private void AddContactFromActor(Actor actor)
        {
            // The rank is read just before each add, so several actors added in one call get ranks
            // in selection order.
            int rank = Contacts.NextRank();
            // The new contact links the chosen actor to the collection's parent when that parent
            // is an Actor; otherwise null is passed.
            Contact contact = new Contact(actor, Contacts.Parent as Actor, Context) { Rank = rank };


            AddItem(contact);
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            Contact actorContact = parameter as Contact;
            if (actorContact != null)
            {
                // Unsaved actors are edited through StartEditActor, which can swap in an existing
                // actor; saved ones open in a standalone edit dialog.
                if (actorContact.Actor.IsNew)
                {
                    StartEditActor(actorContact);
                }
                else
                {
                    JCEditActorModel model = new JCEditActorModel(actorContact.Actor, false, null, true) { ContainerManager = { CanCloseParentWindow = true } };
                    model.ShowDialog();
                }
            }
        }

        private void StartEditActor(Contact data)
        {
            Actor oldActor = data.Actor;

            // The copy is taken before the dialog edits data.Actor in place, so a cancelled edit
            // of a new actor can be undone below.
            Actor actorCopy = OBVATO.Core.BusinessTools.BTActor.CopyActor(Context, data.Actor);

            JCEditActorModel actorModel = new JCEditActorModel(data.Actor, false, null, false) { OnlyValidateOnSave = oldActor.IsNew, DisableLookForActorCommand = true };

            bool result;
            if (oldActor.IsNew)
            {
                // The similar-actor search may replace the model's Data with an existing actor; if
                // it did not, the edit dialog is shown.
                actorModel.LookForSimilarActorCommand.Execute(null);
                if (actorModel.Data == oldActor)
                {
                    result = actorModel.ShowDialog();
                    if (result)
                    {
                        data.CastTo<BusinessObject>().ValidateWarnings = false;
                    }
                }
                else
                {
                    // A matched existing actor is accepted without a dialog; when CompareAddress
                    // returns true the user may copy the address across.
                    if (OBVATO.Core.BusinessTools.BTActor.CompareAddress(oldActor, actorModel.Data))
                    {
                        if(JCMsgBox.ShowYesNo(UIStrings.TxtPhysicalActorDiffExistingActor, MessageBoxYesNoAction.Update) == MessageBoxResult.Yes)
                        {
                            OBVATO.Core.BusinessTools.BTActor.AssignAddress(oldActor, actorModel.Data);
                        }
                    }

                    result = true;
                }

                 
            }
            else
            {
                result = actorModel.ShowDialog();
            }
            
            // A different resulting actor is applied to every contact that pointed at the old one,
            // not just the opened contact.
            if (result && actorModel.Data != oldActor)
            {
                using (CollectionView.DeferRefresh())
                {

                    foreach (Contact item in Collection.Cast<Contact>().Where(x => x.Actor == oldActor))
                    {
                        item.Actor = actorModel.Data;
                    }
                }
            }
            else
            {
                // A cancelled edit of a new actor restores the pre-edit copy on every contact that
                // used it.
                if (!result && oldActor.IsNew)
                {
                    using (CollectionView.DeferRefresh())
                    {
                        foreach (Contact item in Collection.Cast<Contact>().Where(x => x.Actor == oldActor))
                        {
                            item.Actor = actorCopy;
                        }
                    }
                }
            }

            // Clearing Data drops the dialog model's reference to the actor once it is applied.
            actorModel.Data = null;

            if (data != null)
            {
                // Revalidation and an Actor change notice make the grid rebind and show the
                // swapped or restored actor.
                data.IsValid();
                data.NotifyPropertyChanged("Actor");
            }
        }

        protected override bool CanExecuteRemoveItem(object parameter)
        {
            // Any selected item can be removed; nothing else is checked here.
            return parameter != null;
        }
        #region Members and attributes

        private void Contacts_Changed(object sender, EventArgs e)
        {
            //Every time a contact is added/deleted, we need to refresh the 
            //list of the ditinct contact so that blacklist is updated on the fly
            NotifyPropertyChanged("DistinctContactCollection");
        }

        private PhysicalActorReport m_actorReport;

        /// <summary>
        /// Built and loaded with an empty filter on first access, then reused.
        /// </summary>
        private PhysicalActorReport PhysicalActorReport
        {
            get
            {
                if (m_actorReport == null)
                {
                    m_actorReport = new PhysicalActorReport(null);
                    //Applying an empty filter
                    m_actorReport.Load();
                }

                return m_actorReport;
            }
        }

        protected ContactCollection Contacts
        {
            get
            {
                // Null when the underlying collection is not a ContactCollection.
                return Collection as ContactCollection;
            }
        }

        #endregion

        #region Private Members
        private IJCBusinessObjectModel m_ParentModel;
        #endregion
    }
}

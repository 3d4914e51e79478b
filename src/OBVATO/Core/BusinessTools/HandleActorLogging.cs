/*
 * Builds an audit trail of an actor's changes and passes it to BTBusinessObjectLogging. StartAudit
 * keeps the actor, checks whether logging applies, picks a create, update or delete action from
 * the actor's flags and collects detail rows. EndAudit passes those rows to LogAction. The two
 * calls share state only through the three fields, so StartAudit must run first on the same
 * instance, and a later StartAudit replaces the earlier rows. Scalar rows come from the change
 * tracker in base, physical and moral groups. Each child collection then adds its own rows, all
 * while a culture override picked from the logging language is in effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.Audit;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
    public class HandleActorLogging
    {
        /// <summary>
        /// Actor under audit, set by StartAudit and read by every later step.
        /// </summary>
        private Actor m_Actor;
        /// <summary>
        /// Null means nothing to log, so EndAudit does nothing. A non-null list is logged even when
        /// it is empty, which is what happens for deletes.
        /// </summary>
        private List<BOLoggingDetailData> m_Details;
        /// <summary>
        /// Meaningful only while m_Details is non-null. A refused StartAudit leaves the previous
        /// value in place, but EndAudit never reads it then.
        /// </summary>
        private LoggingActions m_Action;

        public void StartAudit(Actor actor)
        {
            m_Actor = actor;
            // Clearing the list first stops a refused audit from reusing rows gathered by an
            // earlier StartAudit on this instance.
            m_Details = null;
            // When logging is refused, this returns with m_Details null, so EndAudit writes no
            // entry.
            if (!CanHandle())
            {
                return;
            }

            m_Details = new List<BOLoggingDetailData>();
            // Deletion is checked before IsNew, so an actor that is both new and deleted is logged
            // as GenericDelete.
            if (m_Actor.IsDeleted)
            {
                m_Action = LoggingActions.GenericDelete;
            }
            else
            {
                m_Action = m_Actor.IsNew
                    ? LoggingActions.GenericCreate
                    : LoggingActions.GenericUpdate;
            }

            // Runs only after m_Details has been allocated and m_Action set, because every
            // collector appends to the list and stamps each row with the action.
            DoAudit();
        }

        public Status EndAudit()
        {
            if (m_Details == null)
            {
                return Status.Success;
            }

            // For a delete, the list reaches this call empty, so only the action and the actor are
            // recorded.
            return BTBusinessObjectLogging.LogAction(
                                                    m_Action,
                                                    m_Actor,
                                                    m_Details);
        }

        /// <summary>
        /// Applies three gates in order: the context must allow logging, the actor must be dirty or
        /// deleted, and the context must not be an import or migration. A deleted but otherwise
        /// clean actor still passes the second gate.
        /// </summary>
        private bool CanHandle()
        {
            if (!BTBusinessObjectLogging.IsLoggingAllowed(m_Actor.Context))
            {
                return false;
            }

            if (!m_Actor.IsDirty && !m_Actor.IsDeleted)
            {
                return false;
            }

            if (m_Actor.Context.IsImportOrMigration())
            {
                return false;
            }

            return true;
        }

        private void DoAudit()
        {
            // Returning here leaves the allocated list empty, so deletes produce an entry without
            // property details.
            if (m_Action is LoggingActions.GenericDelete)
            {
                return;
            }

            // Defaults to the context culture's two-letter name. This is replaced by the master
            // info bureau actor's language code only when the bureau, its actor and that actor's
            // language are all non-null.
            var logLanguage = m_Actor.Context.Culture.TwoLetterISOLanguageName;
            var loggingInfoBureau = m_Actor.Context.GetMasterInfoBureau();
            if (loggingInfoBureau != null && loggingInfoBureau.ActorRef != null && loggingInfoBureau.ActorRef.Language != null)
            {
                logLanguage = loggingInfoBureau.ActorRef.Language.Code;
            }
            // The using block ends the override when collection finishes, including when a
            // collector throws.
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(m_Actor.Context, logLanguage)))
            {
                SynchronizeLoggingBase();
                // Any actor that is not a PhysicalActor takes the moral branch, and
                // SynchronizeLoggingMoralActor casts it to MoralActor on that basis.
                if (m_Actor is PhysicalActor)
                {
                    SynchronizeLoggingPhyicalActor();
                    SynchronizeLoggingCitizenships();
                }
                else
                {
                    SynchronizeLoggingMoralActor();
                }

                // Child collections add their rows in this fixed order, which becomes the order of
                // rows handed to LogAction.
                SynchronizeLoggingEmails();
                SynchronizeLoggingPhones();
                SynchronizeLoggingAddresses();
                SynchronizeLoggingIdNumbers();
                SynchronizeLoggingAuthorizedActors();
                SynchronizeLoggingContacts();
                SynchronizeLoggingClassification();
                SynchronizeLoggingNote();
            }
        }

        private void SynchronizeLoggingBase()
        {
            // Each change pairs an attribute enum key with Initial and New values. Only
            // ActorAttributes and LifetimeAttributes keys are used here, and a null or empty
            // change set adds nothing.
            var changes = m_Actor.Tracker.CastTo<BOChangeTracker>().Changes;
            if (changes != null && changes.Count > 0)
            {
                foreach (var change in changes
                                               .Where(x =>
                                                          x.Key is ActorAttributes ||
                                                          x.Key is LifetimeAttributes))
                {
                    // Attributes the actor marks as not to track are skipped even when they
                    // changed.
                    if (!m_Actor.AttributesNotToTrack.Contains(change.Key))
                    {
                        var detail = new BOLoggingDetailData();
                        // For Language, Type, Start and End, the new value is read from the
                        // actor's current property rather than change.Value.New. The old value is
                        // turned into a readable form such as the language name or the enum
                        // description.
                        if (change.Key.Equals(ActorAttributes.Language))
                        {
                            detail.OldValue = change.Value.Initial?.CastTo<JCLanguage>()?.Name;
                            detail.NewValue = m_Actor.Language?.Name;
                            detail.PropertyId = change.Key.CastTo<int>();
                            detail.PropertyName = "Language";
                        }
                        else if (change.Key.Equals(ActorAttributes.Type))
                        {
                            detail.OldValue = change.Value.Initial?.CastTo<ActorType>().GetEnumDescription();
                            detail.NewValue = m_Actor.Type.GetEnumDescription();
                            detail.PropertyId = change.Key.CastTo<int>();
                            detail.PropertyName = "Type";
                        }
                        else if (change.Key.Equals(LifetimeAttributes.Start))
                        {
                            detail.OldValue = change.Value.Initial?.ToString();
                            detail.NewValue = m_Actor.Start?.ToString();
                            detail.PropertyId = change.Key.CastTo<int>();
                            detail.PropertyName = "Start";
                        }
                        else if (change.Key.Equals(LifetimeAttributes.End))
                        {
                            detail.OldValue = change.Value.Initial?.ToString();
                            detail.NewValue = m_Actor.End?.ToString();
                            detail.PropertyId = change.Key.CastTo<int>();
                            detail.PropertyName = "End";
                        }
                        else
                        {
                            detail.OldValue = change.Value.Initial?.ToString();
                            detail.NewValue = change.Value.New?.ToString();
                            detail.PropertyId = change.Key.CastTo<int>();
                            // Falls back to the enum member's name, so the logged name follows the
                            // attribute enum.
                            detail.PropertyName = change.Key.ToString();
                        }

                        // Every row carries the actor, its class id and the audit action,
                        // whichever branch filled the values.
                        detail.ObjectClassId = m_Actor.ClassId;
                        detail.Object = m_Actor;
                        detail.Action = m_Action;
                        m_Details.Add(detail);
                    }
                }
            }
        }

        private void SynchronizeLoggingPhyicalActor()
        {
            // Reads the same tracker as the base step, but keeps only PhysicalActorAttributes
            // keys, so no change is logged twice.
            var changes = m_Actor.Tracker.CastTo<BOChangeTracker>().Changes;
            var phyicalActor = m_Actor.CastTo<PhysicalActor>();
            if (changes != null && changes.Count > 0)
            {
                foreach (var change in changes.Where(x => x.Key is PhysicalActorAttributes))
                {
                    if (!m_Actor.AttributesNotToTrack.Contains(change.Key))
                    {
                        var detail = new BOLoggingDetailData();

                        if (change.Key.Equals(PhysicalActorAttributes.Gender))
                        {
                            detail.OldValue = change.Value.Initial?.CastTo<Gender>().GetEnumDescription();
                            detail.NewValue = phyicalActor.Gender.GetEnumDescription();
                            detail.PropertyId = change.Key.CastTo<int>();
                            detail.PropertyName = "Gender";
                        }
                        else if (change.Key.Equals(PhysicalActorAttributes.CompanyId))
                        {
                            MoralActor oldCompany = null;
                            // The initial company is stored as an id, and 0 means no company,
                            // giving a null old value. For example, an initial value of 42 loads
                            // MoralActor 42 through BTClassId, and its Name is logged against the
                            // current Company's Name.
                            if (change.Value.Initial.CastTo<int>() != 0)
                            {
                                oldCompany = (MoralActor)BTClassId.GetBusinessObject(ClassIds.Get(typeof(MoralActor)), change.Value.Initial.CastTo<int>(), m_Actor.Context);
                            }

                            detail.OldValue = oldCompany?.Name;
                            detail.NewValue = phyicalActor.Company?.Name;
                            detail.PropertyId = change.Key.CastTo<int>();
                            detail.PropertyName = "Company";
                        }
                        else if (change.Key.Equals(PhysicalActorAttributes.Title))
                        {
                            LocalizableString oldTitle = null;
                            // Works like the company case: a non-zero initial id is resolved in
                            // the "physical_actor_title" localizable strings, and 0 leaves the old
                            // title null.
                            if (change.Value.Initial.CastTo<int>() != 0)
                            {
                                oldTitle = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", change.Value.Initial.CastTo<int>(), m_Actor.Context, false);
                            }

                            detail.OldValue = oldTitle?.ToString();
                            detail.NewValue = phyicalActor.Title?.ToString();
                            detail.PropertyId = change.Key.CastTo<int>();
                            detail.PropertyName = "Title";
                        }
                        else
                        {
                            detail.OldValue = change.Value.Initial?.ToString();
                            detail.NewValue = change.Value.New?.ToString();
                            detail.PropertyId = change.Key.CastTo<int>();
                            detail.PropertyName = change.Key.ToString();
                        }

                        detail.ObjectClassId = m_Actor.ClassId;
                        detail.Object = m_Actor;
                        detail.Action = m_Action;
                        m_Details.Add(detail);
                    }
                }
            }
        }

        private void SynchronizeLoggingMoralActor()
        {
            var changes = m_Actor.Tracker.CastTo<BOChangeTracker>().Changes;
            var moralActor = m_Actor.CastTo<MoralActor>();
            if (changes != null && changes.Count > 0)
            {
                // Moral attributes have no special formatting, so every row uses the ToString of
                // Initial and New.
                foreach (var change in changes.Where(x => x.Key is MoralActorAttributes))
                {
                    if (!m_Actor.AttributesNotToTrack.Contains(change.Key))
                    {
                        var detail = new BOLoggingDetailData();
                        detail.OldValue = change.Value.Initial?.ToString();
                        detail.NewValue = change.Value.New?.ToString();
                        detail.PropertyId = change.Key.CastTo<int>();
                        detail.PropertyName = change.Key.ToString();

                        detail.ObjectClassId = m_Actor.ClassId;
                        detail.Object = m_Actor;
                        detail.Action = m_Action;
                        m_Details.Add(detail);
                    }
                }
            }
        }

        private void SynchronizeLoggingEmails()
        {
            // BuildLoggingDetails produces the rows for each child collection. The calls below
            // follow the same pattern.
            m_Details.AddRange(m_Actor.Emails.BuildLoggingDetails());
        }

        private void SynchronizeLoggingCitizenships()
        {
            var physicalActor = m_Actor.CastTo<PhysicalActor>();
            // Reached only from the PhysicalActor branch, so the cast matches the runtime type.
            m_Details.AddRange(physicalActor.Citizenships.BuildLoggingDetails());
        }

        private void SynchronizeLoggingPhones()
        {
            m_Details.AddRange(m_Actor.Phones.BuildLoggingDetails());
        }

        private void SynchronizeLoggingAddresses()
        {
            m_Details.AddRange(m_Actor.Addresses.BuildLoggingDetails());
        }

        private void SynchronizeLoggingIdNumbers()
        {
            m_Details.AddRange(m_Actor.IdNumbers.BuildLoggingDetails());
        }

        private void SynchronizeLoggingAuthorizedActors()
        {
            m_Details.AddRange(m_Actor.AuthorizedActors.BuildLoggingDetails());
        }

        private void SynchronizeLoggingContacts()
        {
            m_Details.AddRange(m_Actor.Contacts.BuildLoggingDetails());
        }

        private void SynchronizeLoggingNote()
        {
            m_Details.AddRange(m_Actor.Notes.BuildLoggingDetails());
        }

        private void SynchronizeLoggingClassification()
        {
            // Classifications are added before notes because of the call order in DoAudit.
            m_Details.AddRange(m_Actor.Classifications.BuildLoggingDetails());
        }
    }
}

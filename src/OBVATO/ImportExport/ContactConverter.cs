/*
 * Converts contacts in both directions between their data contract and their business object by
 * overriding the creation, loading and field-copy steps of the ObjectConverter base. On import,
 * DoConvert first runs the base step, then resolves both actor ids through GetActorId. GetActorId
 * either parses the string as a business object id or looks it up in the context's id mappings.
 * The contact is filled only when both ids resolve. On export, the dates, both actor ids and the
 * role are copied back, with the role turned into its English/French pair.
 */
using System;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.ImportExport;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.ImportExport
{
    public class ContactConverter : ObjectConverter<DCContact, Contact>
    {
        #region Constructors

        public ContactConverter(ConverterContext context) 
            : base(context)
        {
        }
        #endregion

        #region Methods
        protected override Contact CreateObject(DCContact dcContact, BusinessObject parent)
        {
            // The contact is created with only its parent, cast to Actor, which gives null when
            // the parent is not an Actor; DoConvert sets the actor and owner afterwards.
            return new Contact(null, parent as Actor, Context);
        }

        protected override DCContact CreateObject(Contact businessObject)
        {
            return new DCContact();
        }

        protected override Contact LoadObject(int id)
        {
            return Singleton<ContactCreator>.Instance.Create(id, Context);
        }


        #region convert DC to BO
        protected override bool DoConvert(DCContact dcContact, Contact contact, BusinessObject parent)
        {
           bool result = base.DoConvert(dcContact, contact, parent);
            // Both ends of a contact are actors, so both ids are resolved against the Actor class
            // id; a string that cannot be resolved comes back as 0.
            int actorId = GetActorId(dcContact.ActorId, ClassIds.Get(typeof(Actor)).ToString());
            int contactOfId = GetActorId(dcContact.ActorOfId, ClassIds.Get(typeof(Actor)).ToString());
            // Both actors must resolve, otherwise nothing is copied and the result is false even
            // if the base step succeeded; for example ActorId "12" with an empty ActorOfId gives
            // contactOfId 0 and false.
            if (actorId != 0 && contactOfId != 0)
            {
                contact.Actor = Singleton<ActorCreator>.Instance.Create(actorId, Context);
                contact.ContactOf = Singleton<ActorCreator>.Instance.Create(contactOfId, Context);


                // Dates are copied only when present, so a missing Start or End keeps whatever the
                // contact already holds.
                if (dcContact.Start.HasValue)
                {
                    contact.Start = dcContact.Start;
                }
                if (dcContact.End.HasValue)
                {
                    contact.End = dcContact.End;
                }

                if (dcContact.Role != null)
                {
                    contact.Role = ConvertHelpers.ConvertLocalizableString(dcContact.Role, "contact_role",Context);
                }
            }
            else
            {
                result = false;
            }

            return result;
        }
        #endregion


        #region Convert BO to DC
        protected override void DoConvert(Contact contact, DCContact dcContact)
        {
            base.DoConvert(contact, dcContact);

            if (contact.Start.HasValue)
            {
                dcContact.Start = contact.Start;
            }
            if (contact.End.HasValue)
            {
                dcContact.End = contact.End;
            }

            // Ids are written as plain number strings, the form that GetActorId parses back with
            // ToBOId when the context uses business object ids.
            dcContact.ActorId = contact.ActorId.ToString();
            dcContact.ActorOfId = contact.ContactOfId.ToString();

            if (contact.Role != null)
            {
                dcContact.Role = ConvertHelpers.ConvertLocalizableString(contact.Role);
            }
        }
        #endregion

        private int GetActorId(string stringId, string stringClassId)
        {
            int boId = 0;
            if (!string.IsNullOrEmpty(stringId))
            {
                // With business object ids the string is parsed directly; otherwise it is looked
                // up as an external id for the given class, and a missing mapping leaves 0.
                if (Context.UseBusinessObjectlId)
                {
                    boId = stringId.ToBOId();
                }
                else if (!string.IsNullOrEmpty(stringClassId))
                {
                    IdMapping idMapping = Context.IdMappings.Get(stringClassId, stringId);
                    if (idMapping != null)
                    {
                        boId = idMapping.ObjectId;
                    }
                }
            }
           
            return boId;
        }
        #endregion //Methods
    }
}

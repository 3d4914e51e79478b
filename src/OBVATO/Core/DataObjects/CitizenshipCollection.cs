/*
 * Lists citizenships, building them through the CitizenshipCreator singleton and reaching storage
 * through DACitizenship. Under an Actor parent, each new citizenship takes that actor's id.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CitizenshipCollection : BusinessObjectCollection<Citizenship>
    {
        public CitizenshipCollection(Context context = null) : base(context)
        {
        }

        public CitizenshipCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Citizenship> InstanceCreator
        {
            get { return Singleton<CitizenshipCreator>.Instance; }
        }

        /// <summary>
        /// A citizenship read under its actor belongs to it.
        /// </summary>
        protected override void InitializeInstance(Citizenship instance)
        {
            // Setting ActorId also resets the citizenship's lazy Actor reference. With any other
            // parent, or none, ActorId is left unchanged.
            if (Parent is Actor)
                instance.ActorId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DACitizenship(Context.Storage);
        }
    }
}

/*
 * A filter whose editable items are actors. It turns each selected actor into message criteria by
 * looking up the actor's email addresses and matching MsgAttribute against each one. It ignores
 * result sets: HasMatches is always true, and every added item is marked as matching.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using System;

namespace OBVATO.Core.Filter
{
    public class MsgActorFilter : MultiFilter
    {
        public MsgActorFilter(string name, string key, System.Enum msgAttribute, Context context)
            : base(name, key, null, null, false, null)  
        {
            IsEditable = true;
            EditableItemClassId = ClassIds.Get(typeof(Actor));
            MsgAttribute = msgAttribute;
            m_Context = context;
        }

        public Enum MsgAttribute 
        {
            get;
            private set;
        }

        Context m_Context { get; set; }

        public override bool Add(FilterItem item)
        {
            item.HasMatches = true;
            return base.Add(item);
        }

        public override ICriteria ToCriteria()
        {
            if (!HasInput)
                return null;

            Criteria criteria = new Criteria();

            // When an empty item is allowed, it is the first entry in Items; CreateEmptyCriteria
            // below returns null for it.
            if (AllowEmptyItem)
            {
                FilterItem item = Items.First();
                if (item.IsSelected)
                    criteria.Add(CreateEmptyCriteria(item), Criteria.LogicalOperartors.Or);
            }

            int[] actorIds = (from item in Items where item.IsSelected == true select item.Id).ToArray();

            if (actorIds.Length > 0)
            {
                EmailCollection emails = new EmailCollection(m_Context);
                // A single query loads the emails of all selected actors, and they are then
                // grouped per actor in memory.
                emails.Load(new Criterion(BusinessEntity.Email, EmailAttributes.ActorId, actorIds, Criterion.Operators.In), 0, 0);

                foreach (int actorId in actorIds)
                {
                    var emailsForActor = from x in emails where x.ActorId == actorId select x;
                    // An actor with no stored email adds nothing to the criteria.
                    if (emailsForActor.Any())
                    {
                        Criteria actorCriteria = new Criteria();
                        foreach (Email email in emailsForActor)
                            actorCriteria.Add(new Criterion(IndexedJaltetroEntity.JaltetroDocMsg, MsgAttribute, "<" + email.Address + ">", Criterion.Operators.Like), Criteria.LogicalOperartors.Or);

                        criteria.Add(actorCriteria, Criteria.LogicalOperartors.Or);
                    }

                }
            }

            if(criteria.IsEmpty)
                criteria.Add(new Criterion(IndexedJaltetroEntity.JaltetroDocMsg, StandardAttributes.Id, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);

            return criteria;
        }

        public override bool HasMatches
        {
            get
            {
                return true;
            }
        }

        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
        }

        protected override ICriteria CreateEmptyCriteria(FilterItem firstItem)
        {
            return null;
        }
    }
}

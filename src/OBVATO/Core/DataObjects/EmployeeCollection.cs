/*
 * Holds employee records, either free-standing or as a parent's dependent collection, creating
 * each item through the employee creator. Under an actor, each item is pointed at that actor. For
 * other lists, the actors can be bulk-loaded by their ids in one query and then attached with
 * AssignActors.
 */
using System;
using OBVATO.Core.Filter;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Employee records; under an actor, its own.
    /// </summary>
    public class EmployeeCollection : BusinessObjectCollection<Employee>
    {
        public EmployeeCollection(Context context = null) : base(context)
        {
        }

        public EmployeeCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Employee> InstanceCreator
        {
            get { return Singleton<EmployeeCreator>.Instance; }
        }

        /// <summary>
        /// An employee record read under its actor refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(Employee instance)
        {
            if (Parent is Actor)
                instance.Actor = (Actor)Parent;
        }

        #region Bulk load

        /// <summary>
        /// The actors of all the employees, read in one query.
        /// </summary>
        public ActorCollection LoadRelatedActors(IEnumerable<Enum> attributes = null)
        {
            // The ids are taken from every item as they are, and the loader receives the entity,
            // the Id attribute to match on and the optional attribute list.
            return RelatedObjectsLoader.Load<ActorCollection, Actor>(new ActorCollection(Context), BusinessEntity.Actor, StandardAttributes.Id, this.Select(x => x.ActorId), attributes);
        }

        public void AssignActors(IEnumerable<Actor> actors)
        {
            // Actors are indexed by id, keeping the first of any duplicates: ids 5, 5, 7 give two
            // entries. Employees whose ActorId has no match keep their current actor.
            Dictionary<int, Actor> byId = actors.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (Employee employee in this)
            {
                Actor actor;
                if (byId.TryGetValue(employee.ActorId, out actor))
                {
                    // The tracker is paused around the assignment so that attaching the actor is
                    // kept out of what the tracker records.
                    employee.Tracker.Pause();
                    employee.Actor = actor;
                    employee.Tracker.Resume();
                }
            }
        }

        #endregion

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAEmployee(Context.Storage);
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.IxdeVex;

namespace OBVATO.Core
{
    /// <summary>
    /// The finders of what refers to an actor (matters, employees, logins, other actors...): each
    /// finder registers itself (IRegister) and FindRelations asks every one of them, so the actor
    /// screen can list what uses an actor before it is deleted or merged.
    /// </summary>
    public static class ActorRelationFinders
    {
        private static readonly object s_Lock = new object();
        private static readonly List<IRelationFinder<Actor>> s_Finders = new List<IRelationFinder<Actor>>();

        /// <summary>
        /// Adds the finder; a second finder of the same class replaces the first.
        /// </summary>
        public static void RegisterFinder(IRelationFinder<Actor> finder)
        {
            if (finder == null) return;
            lock (s_Lock)
            {
                s_Finders.RemoveAll(x => x.GetType() == finder.GetType());
                s_Finders.Add(finder);
            }
        }

        public static List<DataRelation> FindRelations(Actor actor)
        {
            List<IRelationFinder<Actor>> finders;
            lock (s_Lock)
            {
                finders = s_Finders.ToList();
            }

            var relations = new List<DataRelation>();
            if (actor == null) return relations;
            foreach (IRelationFinder<Actor> finder in finders)
            {
                IEnumerable<DataRelation> found = finder.FindRelations(actor);
                if (found != null)
                    relations.AddRange(found);
            }
            return relations;
        }
    }
}

/*
 * Lists an actor's employee records, one relation per employee, named by the user code of a
 * matching user login. Each employee needs one or two extra login queries, as the inline comment
 * describes.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.IxdeVex
{
    public class EmployeActorRelation : IRelationFinder<Actor>, IRegister
    {
        public IEnumerable<DataRelation> FindRelations(Actor actor)
        {
            List<DataRelation> relations = new List<DataRelation>();
            string objectRef = CoreStrings.EmployeeClassTypeName;

            EmployeeCollection employees = new EmployeeCollection(actor.Context);
            // Loads the employees whose ActorId is this actor.
            employees.Load(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, actor.Id));
            DataRelation rel;

            foreach (Employee e in employees)
            {
                // A new UserLogin for each employee keeps one employee's loaded login from
                // carrying over into the next one.
                UserLogin userLogin = new UserLogin(actor.Context);
                // Loads by employee id first. When that finds nothing, it loads by actor id. The
                // name is read from whichever load ran last.
                if (userLogin.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.EmployeId, e.Id)) == Status.NotFound)
                {
                    userLogin.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, actor.Id));
                }

                rel = new DataRelation();
                rel.ObjectReference = objectRef;
                rel.Name = userLogin.UserCode;
                rel.Relations = new List<string>();
                // The role label is the employee type name itself.
                rel.Relations.Add(CoreStrings.EmployeeClassTypeName);
                rel.ObjectId = e.Id;
                rel.Ref = e;

                relations.Add(rel);
            }

            return relations;
        }

        public void Register()
        {
            ActorRelationFinders.RegisterFinder(this);
        }
    }
}

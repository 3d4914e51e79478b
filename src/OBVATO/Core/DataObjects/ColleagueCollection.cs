using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ColleagueCollection : BusinessObjectCollection<Colleague>
    {
        public ColleagueCollection(Context context = null) : base(context)
        {
        }

        public ColleagueCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Colleague> InstanceCreator
        {
            get { return Singleton<ColleagueCreator>.Instance; }
        }

        /// <summary>
        /// A colleague read under an employee is that employee's.
        /// </summary>
        protected override void InitializeInstance(Colleague instance)
        {
            if (Parent is Employee)
                instance.ColleagueOf = (Employee)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAColleague(Context.Storage);
        }

        /// <summary>
        /// The rank after the last colleague's (1 for the first).
        /// </summary>
        public int NextRank()
        {
            return Count == 0 ? 1 : this.Max(x => x.Rank) + 1;
        }

        /// <summary>
        /// Adds the source's colleagues (not deleted), with their roles, periods and ranks: the
        /// owner of this collection then works with the same colleagues.
        /// </summary>
        public void CopyFrom(ColleagueCollection source)
        {
            foreach (Colleague colleague in source.Where(x => !x.IsDeleted).ToList())
            {
                Colleague copy = new Colleague(Context);
                copy.EmployeeId = colleague.EmployeeId;
                copy.RoleId = colleague.RoleId;
                copy.Rank = colleague.Rank;
                copy.Start = colleague.Start;
                copy.End = colleague.End;
                if (Parent is Employee)
                    copy.ColleagueOf = (Employee)Parent;
                Add(copy);
            }
        }

        /// <summary>
        /// The employees the colleagues refer to, read in one query (only the attributes given,
        /// when given).
        /// </summary>
        public EmployeeCollection LoadEmployees(Enum[] attributes = null)
        {
            EmployeeCollection result = new EmployeeCollection(Context);
            int[] ids = this.Select(x => x.EmployeeId).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criterion criterion = new Criterion(BusinessEntity.Employee, StandardAttributes.Id, ids, Criterion.Operators.In);
                if (attributes != null)
                    result.Query(attributes.Concat(new Enum[] { StandardAttributes.Id }).Distinct(), criterion);
                else
                    result.Load(criterion);
            }
            return result;
        }

        /// <summary>
        /// Gives each colleague its employee among those given, without reading it again.
        /// </summary>
        public void AssignEmployees(IEnumerable<Employee> items)
        {
            Dictionary<int, Employee> byId = items.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (Colleague item in this)
            {
                if (byId.TryGetValue(item.EmployeeId, out Employee found))
                    item.SetLoadedEmployee(found);
            }
        }
    }
}

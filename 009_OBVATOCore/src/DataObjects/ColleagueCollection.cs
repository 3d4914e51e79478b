using System;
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
    }
}

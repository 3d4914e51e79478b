using System;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Licensing;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edits a planning: its reference date, responsible and activities (one ActivityModel an
    /// activity, in date order), which are made active or inactive all together.
    /// </summary>
    public class PlanningModel : BusinessObjectModel
    {
        private readonly Matter[] m_Matters;
        private PlanningActivityCollectionModel m_Activities;

        /// <summary>
        /// matters: those the planning's activities may be given to.
        /// </summary>
        public PlanningModel(Planning planning, Matter[] matters) : base(planning)
        {
            m_Matters = matters;
        }

        public Planning Planning
        {
            get { return Data as Planning; }
        }

        public Matter[] Matters
        {
            get { return m_Matters; }
        }

        public Matter Matter
        {
            get { return Planning.Matter; }
        }

        public int MatterId
        {
            get { return Planning.MatterId; }
        }

        public int TemplateId
        {
            get { return Planning.TemplateId; }
        }

        public bool Signed
        {
            get { return Planning.Signed; }
        }

        public DateTime ReferenceDate
        {
            get { return Planning.ReferenceDate; }
            set
            {
                if (Planning.ReferenceDate != value)
                {
                    Planning.ReferenceDate = value;
                    NotifyPropertyChanged(nameof(ReferenceDate));
                }
            }
        }

        /// <summary>
        /// The actor responsible for the planning.
        /// </summary>
        public int? ResponsibleId
        {
            get { return Planning.ResponsibleActorId; }
            set
            {
                if (Planning.ResponsibleActorId != value)
                {
                    Planning.ResponsibleActorId = value;
                    NotifyPropertyChanged(nameof(ResponsibleId));
                }
            }
        }

        public PlanningActivityCollectionModel Activities
        {
            get
            {
                if (m_Activities == null)
                    m_Activities = new PlanningActivityCollectionModel(Planning.Activities, Matter);
                return m_Activities;
            }
        }

        /// <summary>
        /// Whether an activity of the planning is still active; setting it makes every activity
        /// active or inactive.
        /// </summary>
        public bool IsActive
        {
            get { return Activities.Any(x => x.IsActive); }
            set
            {
                foreach (ActivityModel activity in Activities)
                    activity.IsActive = value;
                NotifyPropertyChanged(nameof(IsActive));
                NotifyPropertyChanged(nameof(IsDirty));
            }
        }

        public override bool IsDirty
        {
            get { return base.IsDirty || (m_Activities != null && m_Activities.Any(x => x.IsDirty)); }
        }

        /// <summary>
        /// Whether the licence holds the court forms (FPCE) module.
        /// </summary>
        public bool HasFPCERights
        {
            get { return LicensingRights.IsAllowed(LicensingRights.c_ModuleFPCE, false, Context).Successful; }
        }

        public override bool IsValid()
        {
            bool isValid = base.IsValid();
            if (m_Activities != null && !m_Activities.IsValid())
                isValid = false;
            return isValid;
        }

        protected override void FillErrorMsg(System.Collections.Generic.List<string> errors, int errorLevel = 0)
        {
            base.FillErrorMsg(errors, errorLevel);
            if (m_Activities != null)
                errors.Add(m_Activities.GetCollectionErrorMsg(m_Activities.Name, "  • ", errorLevel));
        }

        /// <summary>
        /// Reloads the planning; its activities are read again.
        /// </summary>
        public override Status Load()
        {
            m_Activities = null;
            return base.Load();
        }
    }
}

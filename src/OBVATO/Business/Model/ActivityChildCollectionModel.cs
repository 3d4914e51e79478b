/*
 * Presents the child activities of one parent activity as a bindable collection, passing the
 * parent read from the source ActivityCollection to every ActivityChildModel it creates. Each item
 * forwards its properties to the wrapped Activity and raises change notifications only on real
 * changes. It also lazily builds and caches derived values such as the date calculation and read
 * permission. Validation on Id rejects an activity that has another parent, has children of its
 * own, or already belongs to a planning.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Linq;

namespace OBVATO.Business.Model
{
	///<summary>
	///ActivityChildCollectionModel class. Contains ActivityChildModel items
	///</summary>
	public class ActivityChildCollectionModel : BusinessObjectCollectionModel<ActivityChildModel, Activity>
	{
		private OBVATO.Core.DataObjects.Activity m_Parent;
		#region Constructor
		public ActivityChildCollectionModel(ActivityCollection activities)
			: base(activities)
		{
			// The parent must be stored before InitializeCollection runs, because CreateItem
			// passes m_Parent to each item it builds; it is null when the collection's parent is
			// not an Activity.
			m_Parent = activities.Parent as OBVATO.Core.DataObjects.Activity; ;
			InitializeCollection();
		}
		#endregion
		#region Class Methods
		protected override ActivityChildModel CreateItem(Activity sourceItem)
		{
			return new ActivityChildModel(sourceItem, m_Parent);
		}

		protected override Activity GetSourceItem(ActivityChildModel item)
		{
			return item.Activity;
		}
		#endregion
		public override string Name
		{
			get { return ModelStrings.LinkedActivityCollectionModelName; }
		}

		public OBVATO.Core.DataObjects.Activity Parent
		{
			get { return m_Parent; }
		}
	}

	public class ActivityChildModel : BusinessObjectModel
	{
		private OBVATO.Core.DataObjects.Activity m_Parent;
		internal OBVATO.Core.DataObjects.Activity Activity
		{
			get { return Data as OBVATO.Core.DataObjects.Activity; }
		}
		public DateTime? AutoCalculatedAgreedDelayDate { get; set; }
		public ActivityChildModel(Activity child, Activity parent)
			: base(child)
		{
			m_Parent = parent;
		}

		public string CollectionItemState
		{
			get;
			set;
		}

		public int? ParentId
		{
			get
			{
				return Activity.ParentId;
			}
			set
			{
				if (Activity.ParentId != value)
				{
					Activity.ParentId = value;
					NotifyPropertyChanged("ParentId");
				}
			}
		}

		public string Code
		{
			get
			{
				if (Activity.Definition != null)
				{
					return Activity.Definition.Code;
				}
				else return string.Empty;
			}			
		}


		public int DefinitionId
		{
			get
			{
				return Activity.DefinitionId;
			}
			set
			{
				if (Activity.DefinitionId != value)
				{
					Activity.DefinitionId = value;
					NotifyPropertyChanged("Code");
				}
			}
		}

		protected OBVATO.Core.MetaData.ActivityDateCalculation m_CalculationMethod;
		public OBVATO.Core.MetaData.ActivityDateCalculation CalculationMethod
		{
			get
			{
				// Null means not resolved yet, so a null outcome is looked up again on the next
				// read; a value assigned through the setter is returned as is.
				if (m_CalculationMethod == null)
				{
					OBVATO.Core.MetaData.ActivityDateCalculation calculationMethod = Activity.MetaDataCollection.GetData<OBVATO.Core.MetaData.ActivityDateCalculation>();
					if (calculationMethod != null)
					{
						// With no delay, no adjusted delay and no holiday set, and a child start
						// differing from the parent's, a day delay is derived from the gap: a
						// parent starting day 1 at 08:00 and a child on day 3 at 20:00 give 2.5
						// for both Delay and AdjustedDelay, and a child before its parent gives a
						// negative value.
						if(calculationMethod.Delay == 0 && calculationMethod.AdjustedDelay == 0 && calculationMethod.StatutoryHolidaysId == 0 && m_Parent != null && m_Parent.StartTime != StartTime)
						{
							calculationMethod.DelayUnit = Utilities.Extensions.TimeUnits.Day;
							calculationMethod.DateCalculation = Core.BusinessTools.BTTimetableTemplate.GetDefaultDateCalculation();
							double dayDiff = (StartTime - m_Parent.StartTime).TotalDays;
							calculationMethod.Delay = Convert.ToDecimal(dayDiff);
							calculationMethod.AdjustedDelay = calculationMethod.Delay;
						}
						m_CalculationMethod = calculationMethod;
					}
					else if (Core.BusinessTools.BTEventTemplate.ActivityDefForceNotHoliday(Activity.Definition))
					{
						m_CalculationMethod = Core.BusinessTools.BTEventTemplate.CreateActivityDateCalculation(Activity.Definition);
					}
				}
				return m_CalculationMethod;
			}
			set
			{
				m_CalculationMethod = value;
			}
		}

		public string Color
		{
			get
			{
				if (Activity.Definition != null)
				{
					return Activity.Definition.Color;
				}
				else return string.Empty;
			}
		}

		public string Description
		{
			get
			{
				return Activity.Description;
			}
			set
			{
				if (Activity.Description != value)
				{
					Activity.Description = value;
				}
			}
		}

		public DateTime StartTime
		{
			get
			{
				return Activity.StartTime;
			}
			set
			{
				if (Activity.StartTime != value)
				{
					Activity.StartTime = value;
					NotifyPropertyChanged("StartTime");
				}
			}
		}

		public DateTime? EndTime
		{
			get
			{
				return Activity.EndTime;
			}
		}
		private bool? m_CanRead;
		public bool CanRead
		{
			get {
				// Worked out once and kept for the life of the item: the general permission check
				// must pass, and then, if a definition exists, its role links must accept the
				// current roles.
				if (!m_CanRead.HasValue)
				{
					m_CanRead = Utilities.Singleton<Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1001, 1, Context);
					if (m_CanRead.Value && Activity.Definition != null)
					{
						m_CanRead = Core.BusinessTools.BTRoleObjectLink.ValidateCurrentRoles(Activity.Definition.RoleObjectLinks, Context, false);
					}
				}
				return m_CanRead.Value;
			}
		}
		public bool CanEdit
		{
			get
			{
				// Evaluated on every read; the reason returned by CanEditActivity is dropped.
				string errorMsg = "";
				return Core.BusinessTools.BTActivity.CanEditActivity(Activity, out errorMsg);
			}
		}
		protected override void InitializeValidationManager()
		{
			ValidationManager.Register("Id", new OBVATO.Core.DataObjects.ValidationRuleMethod(ValidateLink));
		}

		private void ValidateLink(ValidationResult result)
		{
			// Only the first matching check sets the message, in this order: a different existing
			// parent, then children on an activity other than the parent itself, then membership
			// in a planning; the first two are skipped when no parent is known.
			if (Activity != null)
			{
				if (Activity.ParentId != null && m_Parent != null && Activity.ParentId != m_Parent.Id)
				{
					result.ErrorMessage = string.Format(Core.CoreStrings.ErrorActivityLinkedActivityAlreadyHasParent);
				}
				else if (m_Parent != null && Activity.Id != m_Parent.Id && Activity.Children.Any())
				{
					result.ErrorMessage = string.Format(ModelStrings.ErrorActivityLinkedActivityAlreadyHasChildren);
				}
				else if (Activity.PlanningId != null)
				{
					result.ErrorMessage = string.Format(ModelStrings.ErrorActivityLinkedActivityInPlanification);
				}
			}
		}
	}
}

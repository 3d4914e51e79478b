namespace OBVATO.Reporting.Builder
{

	using System.Linq;
	using System;
	using System.Collections.Generic;

	using OBVATO.Core.DocGenerator;
	using OBVATO.Core.DocGenerator.BusinessTools;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Filter;
	using OBVATO.Core.Types;
	using OBVATO.Utilities;
	using OBVATO.Core.BusinessTools;
	using OBVATO.Reporting.BusinessTools;

	/// <summary>
	/// Permet de générer une liste des Entrées de temps incluses dans la période
	/// </summary>
	public class TimeLogReport : BaseReport, IReportBuilder
	{

		/// <summary>
		/// The base report runs its queries with the unrestricted context; the caller's context is
		/// kept in UserContext so timesheet restrictions are applied explicitly by the actor
		/// criteria below.
		/// </summary>
		public TimeLogReport(Context context)
			: base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
		{
			UserContext = context;
		}

		public Context UserContext { get; set; } // Contexte de l'utilisateur (peut avoir certaines restrictions)

		public override int GetReportSystemId()
		{

			return OBVATO.Classes.ReportSystemIds.TimeLog;

		}

		public override int GetReportViewSystemId(int viewTypeId)
		{

			// The view type id is read as a TECAgingReportType; any other value maps to
			// ReportViewSystemType.None.
			TECAgingReportType tecAgingReportType = (TECAgingReportType)viewTypeId;
			int result = 0;
			switch (tecAgingReportType)
			{
				case TECAgingReportType.EmployeeCode:
					result = (int)ReportViewSystemType.ReportTECByBudgetUnit;
					break;
				case TECAgingReportType.Client:
					result = (int)ReportViewSystemType.ReportTECByFileAging;
					break;
				case TECAgingReportType.Matter:
					result = (int)ReportViewSystemType.ReportTECByMatter;
					break;
				case TECAgingReportType.Employee:
					result = (int)ReportViewSystemType.ReportTECByUser;
					break;
				default:
					result = (int)ReportViewSystemType.None;
					break;
			}

			return result;

		}

		/// <summary>
		/// Retourne ou défini la date de début des entrées de temps à retourner
		/// </summary>
		public DateTime? MinDate
		{
			set
			{
				if (Dates.Start != value)
				{
					Dates.Start = value;
				}
			}

			get
			{
				return Dates.Start;
			}
		}

		/// <summary>
		/// Retourne ou défini la date de fin des entrées de temps à retourner
		/// </summary>
		public DateTime? MaxDate
		{
			set
			{
				if (Dates.End != value)
				{
					Dates.End = value;
				}
			}

			get
			{
				return Dates.End;
			}
		}



		/// <summary>
		/// Retourne ou défini les identifiants des activités que l'on souhaite inclure
		/// </summary>
		public Int32[] ActivityIds { get; set; }

		/// <summary>
		/// Retourne ou défini les identifiants des entrées de temps à inclure
		/// </summary>
		public int[] TimeEntryObjectIds { get; set; }



		public override ReportBuilderParams GetAvailableParams()
		{
			return base.GetAvailableParams();
		}

		public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
		{

			RpTimeLogCollection result = new RpTimeLogCollection();

			Title = "Entrées de temps";

			// Création d'un sous-titre si aucun de spécifié
			if (string.IsNullOrEmpty(SubTitle))
			{
				string tmp = GetDatesString();
				if (!string.IsNullOrEmpty(tmp)) SubTitle = tmp;
				else SubTitle = ("Toutes les périodes" + Environment.NewLine + SubTitle).Trim();
			}

			// Donne un sous-titre de 'restriction' si certaines restrictions de visibilité sont en application pour cet utilisateur
			SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(Context) + Environment.NewLine + SubTitle).Trim();

			// Paramétrage des entrées de temps à retourner
			ActivityTimeCollection activityTimeCol = new ActivityTimeCollection(Context);
			Criteria criteria = new Criteria();

			// Gestion des dates de début/fin
			if (MinDate.HasValue == true)
			{
				criteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.OccurredOn, MinDate.Value, Criterion.Operators.GreaterThanOrEqual, null), Criteria.LogicalOperartors.And);
			}

			if (MaxDate.HasValue == true)
			{
				// The end bound is exclusive at midnight of the day after MaxDate, so any time of
				// day on the last date is included. Example: MaxDate 2024-03-15 14:30 gives
				// OccurredOn < 2024-03-16 00:00.
				criteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.OccurredOn, MaxDate.Value.Date.AddDays(1), Criterion.Operators.LessThan, null), Criteria.LogicalOperartors.And);
			}

			// Par défaut on applique les restrictions sur la feuille de temps s'il  y en a
			// Si des membres sont demandés, seuls ceux autorisés par la restriction sont conservés.
			RestrictionLevel restriction = UserContext.GetCurrentRestrictionTimesheet();
			// actorIds starts as the requested people and is narrowed to those the timesheet
			// restriction allows; the criterion at the end of the filters reuses this narrowed
			// array.
			int[] actorIds = ActorIds;
			if (ActorIds != null && ActorIds.Any())
			{
				if (restriction != RestrictionLevel.None)
				{
					IEnumerable<int> allowedIds = Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(restriction, UserContext);
					actorIds = ActorIds.Intersect(allowedIds).ToArray();
					// An intersection that leaves no permitted person returns the empty collection
					// at once; loading with no person criterion would instead return entries of
					// every person.
					if (actorIds.Length == 0) return result;
				}
				criteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, actorIds, Criterion.Operators.In, null), Criteria.LogicalOperartors.And);
			}
			else
			{
				if (restriction != RestrictionLevel.None)
				{
					IEnumerable<int> ids = Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(restriction, UserContext);
					criteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, ids.ToArray(), Criterion.Operators.In, null), Criteria.LogicalOperartors.And);
				}
			}

			// Specific entries take precedence over activities, and activities over matters; only
			// the first of these filters that is supplied is applied.
			if (TimeEntryObjectIds != null && TimeEntryObjectIds.Length > 0)
			{
				// Si les entrées de temps sont spécifiées, on les applique
				criteria.Add(new Criterion(EventEntity.ActivityTime, StandardAttributes.Id, TimeEntryObjectIds.ToArray(), Criterion.Operators.In, null), Criteria.LogicalOperartors.And);
			}
			else if (ActivityIds != null && ActivityIds.Length > 0)
			{
				// Gestion des activités
				ActivityCollection col = new ActivityCollection(Context);
				col.Query(new Enum[] { StandardAttributes.Id }, new Criterion(EventEntity.Activity, StandardAttributes.Id, ActivityIds, Criterion.Operators.In, null));
				// If none of the requested activities is found, the empty collection is returned at
				// once rather than loading entries of every activity.
				if (!col.Any()) return result;
				criteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, col.Select(x => x.Id).ToArray(), Criterion.Operators.In, null), Criteria.LogicalOperartors.And);
			}
			else if (MatterIds != null)
			{
				// Gestion des dossiers : charge les activités associées aux dossiers
				ActivityCollection col = new ActivityCollection(Context);
				Criteria cMatter = new Criteria();
				AddMatterCriteria(cMatter, EventEntity.Activity, ActivityAttributes.MatterId);
				col.Query(new Enum[] { StandardAttributes.Id }, cMatter);
				// As with activities, matters that have no activity return the empty collection
				// at once.
				if (!col.Any()) return result;
				criteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, col.Select(x => x.Id).ToArray(), Criterion.Operators.In, null), Criteria.LogicalOperartors.And);
			}

			// This adds the same person criterion a second time when people were requested; both
			// criteria are joined with And.
			if (ActorIds != null && ActorIds.Length > 0)
			{
				// Applique les membres dans tous les cas si spécifié
				criteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, actorIds, Criterion.Operators.In, null), Criteria.LogicalOperartors.And);
			}

			// Remplissage de l'activitytime collection, avec les critères de sélection s'il y en a
			if (criteria.Count > 0) activityTimeCol.Load(criteria);
			else activityTimeCol.Load();

			foreach (ActivityTime item in activityTimeCol)
			{
				RpTimeLog row = new RpTimeLog();
				row.ActivityId = item.ActivityId.ToString();
				row.Code = item.Activity.Definition.Code;
				row.Description = item.Activity.Description;
				row.Duration = Convert.ToDouble(item.ElapsedTime);
				// An entry without a date is shown with DateTime.MinValue rather than left empty.
				row.LogDate = item.OccurredOn.GetValueOrDefault(DateTime.MinValue);
				row.UserName = item.Actor.DisplayName;
				row.MatterId = item.Activity.MatterId;
				row.MatterNumber = item.Activity.Matter.Number;
				row.MatterDesc = item.Activity.Matter.Description;
				// A missing activity state is shown as an empty string.
				row.ActivityState = item.Activity.ActivityState != null ? item.Activity.ActivityState.Value.ToString() : "";
				result.Add(row);
			}

			return result;

		}

		public override long GetCount()
		{
			// Always returns 0; the rows are only known after FetchData runs.
			return 0;
		}

		public override string DataName
		{
			// Name under which the returned collection is exposed to the report template.
			get { return "Logs"; }
		}
	}

}

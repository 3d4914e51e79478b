/*
 * Builds report models that group recorded matter activities and total their hours, fees and
 * outlays. The leaf classes RpTecDetailMatter and RpTecDetailActor hold a sorted activity list and
 * compute each Sum_* on every read by filtering that list. The container classes add up the
 * same-named Sum_* of their children. RpTecDetailActorMatters splits activities into one matter
 * per MatterMatterId, and RpTecDetailActorClients splits them into one pseudo-actor per client.
 * Totals are never stored, so any change to the lists shows on the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting {
	public class RpTecDetailMatters {
		public RpTecDetailMatters() {
			this.Matters = new List<RpTecDetailMatter>();
		}
		public List<RpTecDetailMatter> Matters { get; set; }

		/// <summary>
		/// Totals over all matters; an empty Matters list gives 0 for every sum.
		/// </summary>
		public decimal Sum_HourFA { get { return Matters.Sum(x => x.Sum_HourFA); } }
		public decimal Sum_HourNF { get { return Matters.Sum(x => x.Sum_HourNF); } }
		public decimal Sum_HourInvoiced { get { return Matters.Sum(x => x.Sum_HourInvoiced); } }
		public decimal Sum_FeeFA { get { return Matters.Sum(x => x.Sum_FeeFA); } }
		public decimal Sum_FeeNF { get { return Matters.Sum(x => x.Sum_FeeNF); } }
		public decimal Sum_FeeInvoiced { get { return Matters.Sum(x => x.Sum_FeeInvoiced); } }
		public decimal Sum_Outlay { get { return Matters.Sum(x => x.Sum_Outlay); } }
	}

	public class RpTecDetailMatter {


		/// <summary>
		/// Leaves Activities and Matter null, so the Sum_* and Matter* getters throw until both are
		/// set.
		/// </summary>
		public RpTecDetailMatter() {
		
		}

		/// <summary>
		/// Activities is sorted by FromDate then Id, but Matter is read from the first item of the
		/// unsorted input, which assumes every activity shares one matter. An empty input makes
		/// First throw. The input is enumerated twice.
		/// </summary>
		public RpTecDetailMatter(IEnumerable<RpMatterRecordedActivity> activities) {

			// TRIER LES ACTIVITES
			this.Activities = activities.OrderBy(x => x.FromDate).ThenBy(x => x.Id).ToList();

			// INFOS PAGE DE TITRE
			this.Matter = activities.First().Matter;


		}
		public List<RpMatterRecordedActivity> Activities { get; set; }

		// INFOS PAGE DE TITRE
		internal RpMatterInfos Matter { get; set; }

		#region INFOS PAGE DE TITRE

		/// <summary>
		/// Each Matter* property forwards to Matter for the title page and throws
		/// NullReferenceException while Matter is null.
		/// </summary>
		public int MatterMatterId { get { return Matter.MatterId; } }
		public string MatterMatterNumber { get { return Matter.MatterNumber; } }
		public DateTime? MatterOpenDate { get { return Matter.OpenDate; } }
		public DateTime? MatterEndDate { get { return Matter.EndDate; } }
		public int MatterClientId { get { return Matter.ClientId; } }
		public string MatterClientName { get { return Matter.ClientName; } }
		public string MatterClientNumber { get { return Matter.ClientNumber; } }
		public string MatterClientPhone { get { return Matter.ClientPhone; } }
		public int MatterERDId { get { return Matter.ERDId; } }
		public string MatterERDName { get { return Matter.ERDName; } }
		public int MatterERCId { get { return Matter.ERCId; } }
		public string MatterERCName { get { return Matter.ERCName; } }
		public string MatterMatterDescription { get { return Matter.MatterDescription; } }
		public string MatterMatterType { get { return Matter.MatterType; } }
		public int MatterMatterTypeId { get { return Matter.MatterMatterTypeId; } }
		public string MatterPriceMode { get { return Matter.PriceMode; } }
		public int MatterPriceModeSystemId { get { return Matter.PriceModeSystemId; } }
		public decimal MatterFlatRateAmount { get { return Matter.FlatRateAmount; } }
		public string MatterMatterState { get { return Matter.MatterState; } }
		public List<RpNoteRow> MatterNotes { get { return Matter.Notes; } }
		public int MatterInfoBureauId { get { return Matter.InfoBureauId; } }
		public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant; } }

		#endregion



		/// <summary>
		/// Outlays are excluded from every hour and fee sum and counted only in Sum_Outlay. FA and
		/// NF split the rest by IsFacturable, while Invoiced (InvoiceId &gt; 0) cuts across that
		/// split. For example, a non-outlay, facturable, invoiced 2-hour entry adds 2 to both
		/// Sum_HourFA and Sum_HourInvoiced.
		/// </summary>
		public decimal Sum_HourFA { get { return Activities.Where(x => !x.IsOutlay && x.IsFacturable).Sum(x => x.Hour); } }
		public decimal Sum_HourNF { get { return Activities.Where(x => !x.IsOutlay && !x.IsFacturable).Sum(x => x.Hour); } }
		public decimal Sum_HourInvoiced { get { return Activities.Where(x => !x.IsOutlay && x.InvoiceId > 0).Sum(x => x.Hour); } }
		public decimal Sum_FeeFA { get { return Activities.Where(x => !x.IsOutlay && x.IsFacturable).Sum(x => x.Amount); } }
		public decimal Sum_FeeNF { get { return Activities.Where(x => !x.IsOutlay && !x.IsFacturable).Sum(x => x.Amount); } }
		public decimal Sum_FeeInvoiced { get { return Activities.Where(x => !x.IsOutlay && x.InvoiceId > 0).Sum(x => x.Amount); } }
		/// <summary>
		/// Sums Amount for every outlay, whether or not it is facturable or invoiced.
		/// </summary>
		public decimal Sum_Outlay { get { return Activities.Where(x => x.IsOutlay).Sum(x => x.Amount); } }
	}

	public class RpTecDetailActors {

		public RpTecDetailActors() {
			this.Actors = new List<RpTecDetailActor>();
		}
		public List<RpTecDetailActor> Actors { get; set; }

		/// <summary>
		/// Each total adds the same-named sum of every actor; an empty Actors list gives 0.
		/// </summary>
		public decimal Sum_HourFA { get { return Actors.Sum(x => x.Sum_HourFA); } }

		public decimal Sum_HourNF { get { return Actors.Sum(x => x.Sum_HourNF); } }

		public decimal Sum_HourInvoiced { get { return Actors.Sum(x => x.Sum_HourInvoiced); } }

		public decimal Sum_FeeFA { get { return Actors.Sum(x => x.Sum_FeeFA); } }

		public decimal Sum_FeeNF { get { return Actors.Sum(x => x.Sum_FeeNF); } }

		public decimal Sum_FeeInvoiced { get { return Actors.Sum(x => x.Sum_FeeInvoiced); } }

		public decimal Sum_Outlay { get { return Actors.Sum(x => x.Sum_Outlay); } }
	}


	public class RpTecDetailActor {


		public RpTecDetailActor() {

		}

		/// <summary>
		/// Sorts by FromDate, then MatterMatterNumber, then Id, so entries on the same date are
		/// grouped by matter. The Actor* fields are left for the caller to set.
		/// </summary>
		public RpTecDetailActor(IEnumerable<RpMatterRecordedActivity> activities) {
			this.Activities = activities.OrderBy(x => x.FromDate).ThenBy(x => x.MatterMatterNumber).ThenBy(x => x.Id).ToList();
		}

		public int ActorId { get; set; }
		public string ActorName { get; set; }
		public string ActorNumber { get; set; }
		public string ActorPhone { get; set; }
		public List<RpMatterRecordedActivity> Activities { get; set; }


		/// <summary>
		/// Uses the same filters as RpTecDetailMatter's sums, applied to this actor's activities.
		/// </summary>
		public decimal Sum_HourFA { get { return Activities.Where(x => !x.IsOutlay && x.IsFacturable).Sum(x => x.Hour); } }
		public decimal Sum_HourNF { get { return Activities.Where(x => !x.IsOutlay && !x.IsFacturable).Sum(x => x.Hour); } }
		public decimal Sum_HourInvoiced { get { return Activities.Where(x => !x.IsOutlay && x.InvoiceId > 0).Sum(x => x.Hour); } }
		public decimal Sum_FeeFA { get { return Activities.Where(x => !x.IsOutlay && x.IsFacturable).Sum(x => x.Amount); } }
		public decimal Sum_FeeNF { get { return Activities.Where(x => !x.IsOutlay && !x.IsFacturable).Sum(x => x.Amount); } }
		public decimal Sum_FeeInvoiced { get { return Activities.Where(x => !x.IsOutlay && x.InvoiceId > 0).Sum(x => x.Amount); } }
		public decimal Sum_Outlay { get { return Activities.Where(x => x.IsOutlay).Sum(x => x.Amount); } }



	}

	public class RpTecDetailActorsMatters {
		public RpTecDetailActorsMatters() {
			this.Actors = new List<RpTecDetailActorMatters>();
		}
		public List<RpTecDetailActorMatters> Actors { get; set; }
		
		public decimal Sum_HourFA { get { return Actors.Sum(x => x.Sum_HourFA); } }
		public decimal Sum_HourNF { get { return Actors.Sum(x => x.Sum_HourNF); } }
		public decimal Sum_HourInvoiced { get { return Actors.Sum(x => x.Sum_HourInvoiced); } }
		public decimal Sum_FeeFA { get { return Actors.Sum(x => x.Sum_FeeFA); } }
		public decimal Sum_FeeNF { get { return Actors.Sum(x => x.Sum_FeeNF); } }
		public decimal Sum_FeeInvoiced { get { return Actors.Sum(x => x.Sum_FeeInvoiced); } }

		public decimal Sum_Outlay { get { return Actors.Sum(x => x.Sum_Outlay); } }
	}

	public class RpTecDetailActorMatters : RpTecDetailMatters {

		public RpTecDetailActorMatters() {
			
		}

		/// <summary>
		/// Orders by MatterMatterNumber before grouping on MatterMatterId. GroupBy keeps groups in
		/// order of first appearance, so Matters ends up in matter-number order. For example,
		/// numbers B-2 (id 7) and A-1 (id 9) put the id-9 matter first. The Actor* fields stay
		/// unset here.
		/// </summary>
		public RpTecDetailActorMatters(IEnumerable<RpMatterRecordedActivity> activities) : base() {

			// PAR MATTIERE
			foreach (var matter in activities.OrderBy(x => x.MatterMatterNumber).GroupBy(x => x.MatterMatterId)) {

				// Each group is non-empty and holds one matter's activities, which meets
				// RpTecDetailMatter's need for a shared matter.
				Matters.Add(new RpTecDetailMatter(matter));

			}

		}


		public int ActorId { get; set; }
		public string ActorName { get; set; }
		public string ActorNumber { get; set; }
		public string ActorPhone { get; set; }
	}

	public class RpTecDetailActorsClients {
		public RpTecDetailActorsClients() {
			this.MainActors = new List<RpTecDetailActorClients>();
		}
		/// <summary>
		/// Sum_* here adds each entry's inherited totals, which in turn add up its per-client
		/// actors.
		/// </summary>
		public List<RpTecDetailActorClients> MainActors { get; set; }

		public decimal Sum_HourFA { get { return MainActors.Sum(x => x.Sum_HourFA); } }
		public decimal Sum_HourNF { get { return MainActors.Sum(x => x.Sum_HourNF); } }
		public decimal Sum_HourInvoiced { get { return MainActors.Sum(x => x.Sum_HourInvoiced); } }
		public decimal Sum_FeeFA { get { return MainActors.Sum(x => x.Sum_FeeFA); } }
		public decimal Sum_FeeNF { get { return MainActors.Sum(x => x.Sum_FeeNF); } }
		public decimal Sum_FeeInvoiced { get { return MainActors.Sum(x => x.Sum_FeeInvoiced); } }

		public decimal Sum_Outlay { get { return MainActors.Sum(x => x.Sum_Outlay); } }
	}

	/// <summary>
	/// Reuses RpTecDetailActors with clients standing in for actors, so the inherited Sum_* totals
	/// add up per client.
	/// </summary>
	public class RpTecDetailActorClients : RpTecDetailActors {
		public RpTecDetailActorClients() {
			
		}

		/// <summary>
		/// Orders by MatterClientNumber, then groups on MatterClientId, giving one RpTecDetailActor
		/// per client in client-number order.
		/// </summary>
		public RpTecDetailActorClients(IEnumerable<RpMatterRecordedActivity> activities) : base() {

			// PAR CLIENT
			foreach (var client in activities.OrderBy(x => x.MatterClientNumber).GroupBy(x => x.MatterClientId)) {

				var _act = new RpTecDetailActor(client);

				// ON INTERPRETE LE CLIENT COMME UN ACTEUR
				var _first = client.First();
				
				// Client fields come from the group's first activity, so they are assumed to be
				// the same across that client's activities.
				_act.ActorId = _first.MatterClientId;
				_act.ActorName = _first.MatterClientName;
				_act.ActorNumber = _first.MatterClientNumber;
				_act.ActorPhone = _first.MatterClientPhone;

				Actors.Add(_act);

			}

		}


		/// <summary>
		/// Neither constructor fills these; the caller sets them.
		/// </summary>
		public int ActorId { get; set; }
		public string ActorName { get; set; }
		public string ActorNumber { get; set; }
		public string ActorPhone { get; set; }
	}

}

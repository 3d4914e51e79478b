namespace OBVATO.Reporting
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using OBVATO.Core.DataObjects;
	using OBVATO.SYRANOR.BusinessTools;
	using OBVATO.Utilities;

	/// <summary>
	/// Actor card plus the actor's implications in matters.
	/// </summary>
	public class RpActorImplication : RpActorCard
	{
		public RpActorImplication( Actor actor )
			: base( actor )
		{
			Implications = new List<RpMatterImplication>();
		}

		/// <summary>
		/// Get the list of implication (from Finished Matter within 5 years and in progress)
		/// </summary>
		public List<RpMatterImplication> Implications { get; set; }
	}

	/// <summary>
	/// Class display on report (victory).
	/// </summary>
	public class RpMatterImplication
	{
		private RpMatterInfos m_Matter;

		public RpMatterImplication()
		{
			Shares = new List<RpImplicationShares>();
		}

		/// <summary>
		/// Created on first read, so the Matter* pass-through properties never hit a null matter.
		/// </summary>
		internal RpMatterInfos Matter
		{
			get
			{
				if(m_Matter == null)
				{
					m_Matter = new RpMatterInfos();
				}
				return m_Matter;
			}
			set
			{
				m_Matter = value;
			}
		}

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

		/// <summary>
		/// Get the date when the implication start.
		/// </summary>
		public DateTime? Start { get; set; }

		/// <summary>
		/// Get the date where the implication end (for Corpo or intervenant only)
		/// </summary>
		public DateTime? End { get; set; }

		/// <summary>
		/// Active when there is no end date or it is today or later; one that ended yesterday is
		/// inactive.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return !End.HasValue || !(End.Value < DateTime.Today);
			}
		}

		public string Title { get; set; }
		public int TitleSystemId { get; set; }
		/// <summary>
		/// Get the function of Actor in Corpo
		/// </summary>
		public string Function { get; set; }
		/// <summary>
		/// Get the person or corporation related of the Actor
		/// </summary>
		public string RelatedTo { get; set; }
		/// <summary>
		/// Get True if implication was define by an existing ribbon exiting in a matter (ex: victory)
		/// </summary>
		public bool IsCorpoRole { get; set; }
		/// <summary>
		/// Get True if implication was define by a ribbon of type intervenant.
		/// </summary>
		public bool IsIntervenor { get; set; }
		/// <summary>
		/// Get True if implication was define by a ribbon of type relation.
		/// </summary>
		public bool IsRelation { get; set; }
		/// <summary>
		/// Get True if implication was define by a ribbon of type reference person.
		/// </summary>
		public bool IsReferencePerson { get; set; }
		/// <summary>
		/// Get True if implication was define by a ribbon of type other.
		/// </summary>
		public bool IsOther { get; set; }
		/// <summary>
		/// Get true if implication was define by a ribbon of type contact.
		/// </summary>
		public bool IsContact { get; set; }

		/// <summary>
		/// The title test is applied only to corporate-role implications; other kinds with the same
		/// title id give false.
		/// </summary>
		public bool IsCorpoAdmin
		{
			get { return IsCorpoRole && CorpoActorTitleAndFunctionIds.DirectorAndDerivatives.Contains( TitleSystemId ); }
		}

		public bool IsCorpoOfficer
		{
			// Only title id 2 counts as an officer.
			get { return IsCorpoRole && TitleSystemId == 2; }
		}

		public bool IsCorpoShareholder
		{
			get { return IsCorpoRole && CorpoActorTitleAndFunctionIds.ShareholderAndDerivatives.Contains( TitleSystemId ); }
		}

		public bool IsCorpoExternalRole
		{
			// A corporate role with title id 0 is treated as external.
			get { return IsCorpoRole && TitleSystemId == 0; }
		}

		public List<RpImplicationShares> Shares { get; set; }
	}

	public class RpImplicationShares
	{
		public string CategName { get; set; }
		public string CategFullName { get; set; }
		public decimal Quantity { get; set; }
		public string LastCertificate { get; set; }
	}
}

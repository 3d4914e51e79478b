/*
 * Wraps a lawyer metadata record that belongs to an actor so it can be edited through bindable
 * properties. Getters read from a lazily cast Lawyer object. Setters write only when the value
 * differs, then raise a change notification named after the property. Save stamps the metadata
 * with the actor's identity and saves it, and only then marks and saves the actor. Delete removes
 * the metadata from the actor and clears its lawyer flag, without calling any save itself.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Properties;

namespace OBVATO.Business.Model
{
	public class LawyerModel : BusinessObjectModel
	{
		/// <summary>
		/// The actor must not be null; the assert checks this only in debug builds.
		/// </summary>
		public LawyerModel(OBVATO.Core.DataObjects.MetaData lawyerMetaData, OBVATO.Core.DataObjects.Actor actor) : base(lawyerMetaData)
		{
			System.Diagnostics.Debug.Assert(actor != null);
			this.m_Actor = actor;
		}
		
		public string ActorName
		{
			get
			{ return this.Actor.DisplayName; }
		}
		
		public int BarreauId
		{
			get
			{ return this.Lawyer.BarreauId; }
			set
			{
                // Comparing first means assigning an unchanged value raises no notification; the
                // other setters follow the same pattern.
                if (this.Lawyer.BarreauId != value)
                {
					this.Lawyer.BarreauId = value;
					this.NotifyPropertyChanged("BarreauId");
				}
			}
		}
		
		public int StartYear
		{
			get
			{ return this.Lawyer.StartYear; }
			set
			{
				if (this.Lawyer.StartYear != value)
				{
					this.Lawyer.StartYear = value;
					this.NotifyPropertyChanged("StartYear");
				}
			}
		}

		public bool IsCivilMediator
		{
			get
			{ return this.Lawyer.IsCivilMediator; }
			set
			{
                if (this.Lawyer.IsCivilMediator != value)
                {
					this.Lawyer.IsCivilMediator = value;
					this.NotifyPropertyChanged("IsCivilMediator");
				}
			}
		}
		
		public bool IsFamilyMediator
		{
			get
			{ return this.Lawyer.IsFamilyMediator; }
			set
			{
                if (this.Lawyer.IsFamilyMediator != value)
                {
					this.Lawyer.IsFamilyMediator = value;
					this.NotifyPropertyChanged("IsFamilyMediator");
				}
			}
		}

		public bool IsSmallClaimMediator
		{
			get
			{ return this.Lawyer.IsSmallClaimMediator; }
			set
			{
                if (this.Lawyer.IsSmallClaimMediator != value)
                {
					this.Lawyer.IsSmallClaimMediator = value;
					this.NotifyPropertyChanged("IsSmallClaimMediator");
				}
			}
		}

		protected override void AttachData()
		{
			base.AttachData();
			// A null property name is the usual signal that every property may have changed once
			// new data is attached.
			NotifyPropertyChanged((string)null);
		}

		public override OBVATO.Core.DataObjects.Status Save()
		{
			// These ids are set before base.Save so the stored record points to this actor.
			LawyerMetaData.ObjectId = this.Actor.Id;
			LawyerMetaData.ObjectClassId = this.Actor.ClassId;

			OBVATO.Core.DataObjects.Status status = base.Save();
			// If the metadata save does not return OK, the actor is neither flagged nor saved, and
			// that status is returned.
			if (status == OBVATO.Core.DataObjects.Status.OK)
			{
				BTActor.SetActorLawyerProperty(m_Actor, true, null);
				status = this.m_Actor.Save();
			}
			return status;
		}
		
		public override OBVATO.Core.DataObjects.Status Delete()
		{
			m_Actor.MetaData.Remove(LawyerMetaData);
			BTActor.SetActorLawyerProperty(m_Actor, false, null);
			return OBVATO.Core.DataObjects.Status.OK;
		}
		#region Protected Members

		protected OBVATO.Core.MetaData.Lawyer Lawyer
		{
			get
			{
                // The as cast yields null when the object is not a Lawyer; a null is not cached,
                // so the cast runs again on the next access.
                if (this.m_Lawyer == null)
                {
					this.m_Lawyer = this.LawyerMetaData.MetaDataObject as OBVATO.Core.MetaData.Lawyer;
				}
				return this.m_Lawyer;
			}
		}

		protected OBVATO.Core.DataObjects.MetaData LawyerMetaData
		{
			get
			{
                if (this.m_LawyerMetaData == null)
                {
					this.m_LawyerMetaData = this.Data as OBVATO.Core.DataObjects.MetaData;
				}
				return this.m_LawyerMetaData;
			}
		}

		protected OBVATO.Core.DataObjects.Actor Actor
		{
			get
			{ return this.m_Actor; }
		}
		#endregion

		private OBVATO.Core.DataObjects.Actor m_Actor = null;
		private OBVATO.Core.MetaData.Lawyer m_Lawyer = null;
		private OBVATO.Core.DataObjects.MetaData m_LawyerMetaData = null;
	}
}

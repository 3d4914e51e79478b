/*
 * Abstract base for a wizard that lazily resolves its incorporation data and its list of steps.
 * When the stored id is positive, the data is loaded through the third-party data creator;
 * otherwise the subclass's CreateData supplies it. The step list comes from the subclass's
 * CreateSteps on first access and is then cached. Setting either the id or the data keeps the
 * other in line and raises change notifications for both properties.
 */
using OBVATO.Core.ThirdParty.DataObjects;
using System.Collections.Generic;

namespace OBVATO.Business.Model
{
	public abstract class IncorporationWizard : OBVATO.Utilities.JCBaseModel
	{
		protected OBVATO.Core.DataObjects.Context m_Context;

		private int m_IncorporationDataId = 0;
		private IncorporationData m_IncorporationData;

		private List<WizardStep> m_Steps;
		public abstract OBVATO.Core.DataObjects.Status ExecuteNextStep();
		protected abstract List<WizardStep> CreateSteps();
		protected abstract IncorporationData CreateData();

		public IncorporationWizard(OBVATO.Core.DataObjects.Context context, int incorporationDataId = 0)
		{
			m_Context = context;
			m_IncorporationDataId = incorporationDataId;
		}

		public int IncorporationDataId
		{
			get
			{
				// Returns the loaded object's Id, not the stored id, so a wizard built with an id
				// still reports 0 until IncorporationData is first read.
				return m_IncorporationData != null ? m_IncorporationData.Id : 0;
			}
			protected set
			{
				if (m_IncorporationDataId != value)
				{
					m_IncorporationDataId = value;
					// Dropping the cached object makes the next IncorporationData read reload it
					// for the new id.
					m_IncorporationData = null;

					NotifyPropertyChanged("IncorporationDataId");
					NotifyPropertyChanged("IncorporationData");
				}
			}
		}

		public IncorporationData IncorporationData
		{
			get
			{
				if (m_IncorporationData == null)
				{
					if (m_IncorporationDataId > 0)
					{
						m_IncorporationData = OBVATO.Utilities.Singleton<ThirdPartyDataCreator>.Instance.Create
							(m_IncorporationDataId, m_Context) as IncorporationData;
					}
					else
					{
						m_IncorporationData = CreateData();
					}
				}

				return m_IncorporationData;
			}
			protected set
			{
				if (m_IncorporationData != value)
				{
					m_IncorporationData = value;
					m_IncorporationDataId = (m_IncorporationData != null ? m_IncorporationData.Id : 0);

					NotifyPropertyChanged("IncorporationData");
					NotifyPropertyChanged("IncorporationDataId");
				}
			}
		}

		public JCIncorporationState State
		{
			get
			{
				// Reading IncorporationData here can trigger the load or creation of the data.
				return IncorporationData.IncoStatus;
			}
		}

		public List<WizardStep> Steps
		{
			get
			{
				if (m_Steps == null)
				{
					m_Steps = CreateSteps();
				}

				return m_Steps;
			}
		}
	}
}

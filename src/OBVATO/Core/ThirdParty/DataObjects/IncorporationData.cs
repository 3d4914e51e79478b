/*
 * Corporate-request data for an incorporation, with its fields in a JCIncorporationBaseMetaData
 * nested in the JCCorpoRequestBaseMetaData payload. Scalar properties write through and notify on
 * change. The Incorporation object is cached in m_Incorporation and subscribed to, so any change
 * to its own properties raises Incorporation again. RefreshIncorporationData re-points that cache
 * after Refresh so it follows the reloaded payload.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class IncorporationData : CorpoRequestData
	{
		/// <summary>
		/// The cached object has a hooked PropertyChanged handler, so it must be unhooked before it
		/// is replaced or the old object would keep raising Incorporation changes.
		/// </summary>
		private BaseMetaData m_Incorporation;
		public IncorporationData(Context context = null) : this(0, context)
		{
		}

		public IncorporationData(int internalId, Context context = null) : base(internalId, context)
		{
		}

		public IncorporationData(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
		{
		}
		public BaseMetaData Incorporation
		{
			get
			{
				// The object is loaded and subscribed on first read. A null payload value stays
				// uncached and is looked up again on the next read.
				if (m_Incorporation == null)
				{
					m_Incorporation = IncoMetaData.Incorporation;
					if (m_Incorporation != null) AddHandler(m_Incorporation, m_Incorporation_PropertyChanged);
				}
				
				return m_Incorporation;
			}
			set
			{
				if (m_Incorporation != null) RemoveHandler(m_Incorporation, m_Incorporation_PropertyChanged);
				
				m_Incorporation = null;
				// Assigning null only drops the cache and its handler and leaves the stored
				// payload value as it was, so a later read loads that value again.
				if (value != null)
				{
					IncoMetaData.Incorporation = value;
					m_Incorporation = value;
					AddHandler(m_Incorporation, m_Incorporation_PropertyChanged);
				}
				NotifyPropertyChanged(nameof(Incorporation));
			}
		}

		private void m_Incorporation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			NotifyPropertyChanged(nameof(Incorporation));
		}

		public int ActorId
		{
			get => IncoMetaData.ActorId;
			set
			{
				if (IncoMetaData.ActorId != value)
				{
					IncoMetaData.ActorId = value;
					NotifyPropertyChanged(nameof(ActorId));
				}
			}
		}
		public int MatterId
		{
			get => IncoMetaData.MatterId;
			set
			{
				if (IncoMetaData.MatterId != value)
				{
					IncoMetaData.MatterId = value;
					NotifyPropertyChanged(nameof(MatterId));
				}
			}
		}
		public DateTime? Sended
		{
			get => IncoMetaData.Sended;
			set
			{
				if (IncoMetaData.Sended != value)
				{
					IncoMetaData.Sended = value;
					NotifyPropertyChanged(nameof(Sended));
				}
			}
		}
		public JCIncorporationState IncoStatus
		{
			get
			{
				// The stored int is turned into the enum through its string form. Enum.Parse
				// accepts any numeric string, so an undefined number gives an unnamed enum value
				// instead of an error.
				return (JCIncorporationState)Enum.Parse(typeof(JCIncorporationState), IncoMetaData.IncoStatus.ToString());
			}
			set
			{
				IncoMetaData.IncoStatus = (int)value;
				NotifyPropertyChanged(nameof(IncoStatus));
			}
		}
		public void RefreshIncorporationData()
		{
			Refresh();
			if (m_Incorporation != null) RemoveHandler(m_Incorporation, m_Incorporation_PropertyChanged);
			m_Incorporation = IncoMetaData.Incorporation;
			if (m_Incorporation != null) AddHandler(m_Incorporation, m_Incorporation_PropertyChanged);
			NotifyPropertyChanged(nameof(Incorporation)); 
		}

		private JCIncorporationBaseMetaData IncoMetaData
		{
			get
			{
				if (!((ObjectData as JCCorpoRequestBaseMetaData).Data is JCIncorporationBaseMetaData))
					(ObjectData as JCCorpoRequestBaseMetaData).Data = new JCIncorporationBaseMetaData();

				return (ObjectData as JCCorpoRequestBaseMetaData).Data as JCIncorporationBaseMetaData; ;
			}
		}
    }
}

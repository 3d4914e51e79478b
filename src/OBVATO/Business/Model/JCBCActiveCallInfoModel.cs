/*
 * Holds the state of the current call as a bindable model: its identifiers, direction, telephony
 * status and the called participant. Each setter compares against the stored value and raises
 * NotifyPropertyChanged only when it differs, so assigning the same value twice notifies once. To
 * is created lazily on first read and has no setter, so callers fill in its properties rather than
 * replace it.
 */
using OBVATO.Utilities;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.Business.Model
{
	public class JCBCActiveCallInfoModel : JCBaseModel
	{
		#region member variables

		private string m_Id;
		private Direction m_Direction;
		private TelephonyStatus m_CallStatus;
		private JCBCCallParticipantModel m_To;
		private string m_SessionId;

		#endregion

		public JCBCActiveCallInfoModel() {
			// A new call reports Ringing until another status is assigned.
			m_CallStatus = TelephonyStatus.Ringing;
		}

		public string Id
		{
			get { return m_Id; }
			set
			{
				if (m_Id != value)
				{
					m_Id = value;
					NotifyPropertyChanged("Id");
				}
			}
		}
		public string SessionId
		{
			get { return m_SessionId; }
			set
			{
				if (m_SessionId != value)
				{
					m_SessionId = value;
					NotifyPropertyChanged("SessionId");
				}
			}
		}
		public JCBCCallParticipantModel To
		{
			get
			{
				if (m_To == null) {
					m_To = new JCBCCallParticipantModel();
				}

				return m_To;
			}
			
		}
		public Direction Direction
		{
			get { return m_Direction; }
			set
			{
				if (m_Direction != value)
				{
					m_Direction = value;
					NotifyPropertyChanged("Direction");
				}
			}
		}

		public TelephonyStatus CallStatus
		{
			get { return m_CallStatus; }
			set
			{
				if (m_CallStatus != value)
				{
					m_CallStatus = value;
					NotifyPropertyChanged("CallStatus");
				}
			}
		}
	}
}

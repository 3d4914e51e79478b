/*
 * Describes one party of a call: its phone number, the matched Actor and the name to show. Each
 * setter compares with the stored value using != and raises NotifyPropertyChanged only when it
 * differs, so repeated equal assignments stay silent. All three values start null, and nothing in
 * this class fills them.
 */
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.Business.Model
{
	public class JCBCCallParticipantModel : JCBaseModel
	{
		#region member variables

		private JCPhoneNumber m_PhoneNumber;
		private Actor m_ActorRef;
		private string m_DisplayName;

		#endregion

		public JCBCCallParticipantModel()
		{
		}

		public string DisplayName
		{
			get { return m_DisplayName; }
			set
			{
				if (m_DisplayName != value)
				{
					m_DisplayName = value;
					NotifyPropertyChanged("DisplayName");
				}
			}
		}

		public Actor ActorRef
		{
			get { return m_ActorRef; }
			set
			{
				if (m_ActorRef != value)
				{
					m_ActorRef = value;
					NotifyPropertyChanged("ActorRef");
				}
			}
		}

		public JCPhoneNumber PhoneNumber
		{
			get
			{
				return m_PhoneNumber;
			}

			set
			{
				if (m_PhoneNumber != value)
				{
					m_PhoneNumber = value;
					NotifyPropertyChanged("PhoneNumber");
				}
			}
		}
	}
}

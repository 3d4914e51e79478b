using OBVATO.Utilities;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using System;
using System.Linq;
using System.Collections.Generic;

namespace OBVATO.Business.Model
{
	public class JCBCMainModel : JCBaseModel
	{
		private JCBCActiveCallInfoModel m_ActiveCall;
		private TimeSpan m_CallTotalTime;

		public JCBCMainModel(Context context)
		{
			Context = context;
		}

		public DateTime StartTime { get; set; }

		public TimeSpan CallTotalTime
		{
			get { return m_CallTotalTime; }
			set
			{
				if (m_CallTotalTime != value)
				{
					m_CallTotalTime = value;
					NotifyPropertyChanged("CallTotalTime");
				}
			}
		}

		public Context Context { get; set; }

		/// <summary>
		/// Created lazily with Ringing status. The same instance is reused for later calls so that
		/// bindings keep working.
		/// </summary>
		public JCBCActiveCallInfoModel ActiveCall
		{
			get
			{
				if (m_ActiveCall == null)
				{
					m_ActiveCall = new JCBCActiveCallInfoModel();
					BusinessConnectModule bcModule = BusinessConnectModule.GetBusinessConnectModule(Context);
				}

				return m_ActiveCall;
			}
		}

		public void UpdateCallEvent(DetailedPresenceEvent presenceEvent)
		{
			//Le appels sont dans les activeCalls
			BusinessConnectModule bcModule = BusinessConnectModule.GetBusinessConnectModule(Context);
			// Only the merged call is applied. Nothing is updated when no call is active.
			ActiveCallInfo callInfo = MergeActiveCallInfos(presenceEvent.ActiveCalls);
			if (callInfo != null)
			{
				UpdateCall(callInfo);
			}
		}

		private void UpdateCall(ActiveCallInfo callInfo)
		{
			//Mise à jour du call actif
			ActiveCall.CallStatus = callInfo.TelephonyStatus;
			ActiveCall.Direction = callInfo.Direction;
			ActiveCall.Id = callInfo.Id;
			ActiveCall.SessionId = callInfo.SessionId;
			UpdateParticipant(ActiveCall.To, callInfo.To);
		}

		private void UpdateParticipant(JCBCCallParticipantModel participant, string phoneNumber)
		{
			participant.PhoneNumber = new JCPhoneNumber(phoneNumber, "");
			// Rechercher l'acteur correspondant au numéro de téléphone.
			PhoneCollection phoneCollection = new PhoneCollection(Context);
			//L'osservabliEvent voit le numero de téléphone complet avec l'indication du pays
			try
			{
				// The E.164 form minus its first two characters is used as the number suffix, e.g.
				// "+15145551234" becomes "5145551234". If conversion fails, the raw number is
				// kept.
				phoneNumber = participant.PhoneNumber.ToE164().Remove(0, 2);
			}
			catch 
			{
			}
			
			// An ENDWITH match ignores country prefixes. When several phones match, the first one
			// is used.
			phoneCollection.Load(new Criterion(BusinessEntity.Phone, PhoneAttributes.Number, phoneNumber, Criterion.Operators.ENDWITH), 0, 0);
			if (phoneCollection.Count > 0)
			{
				participant.ActorRef = phoneCollection[0].Actor;
				participant.DisplayName = participant.ActorRef.DisplayName;
			}
			else
			{
				// Shown when no known phone matches the number.
				participant.ActorRef = null;
				participant.DisplayName = "???";
			}

		}

		private ActiveCallInfo MergeActiveCallInfos(IEnumerable<ActiveCallInfo> activeCallInfos)
		{
			List<ActiveCallInfo> activeCallInfoList = activeCallInfos.ToList();
			ActiveCallInfo outgoingCallInfo = null;

			// Sommes nous en communication?
			if (activeCallInfoList.Count > 1)
			{
				// Chercher un appel sortant
				outgoingCallInfo = activeCallInfoList.FirstOrDefault(x => x.Direction == Direction.Outbound);

				if (outgoingCallInfo != null)
				{
					// La valeur "From" doit être utilisée pour le "To" puisque que la valeur "To" sera mise à jour avec la valeur 'From". 
					//Les données que l'osservable retourne sont invalides, une fois sur deux. Les correspondants sont inversés
					//Il garde le "TO"
					string number = outgoingCallInfo.From;
					try
					{
						number = new JCPhoneNumber(number, "").ToE164();
					}
					catch {
					}
					// From is written into To, because UpdateCall reads only To.
					outgoingCallInfo.To = number;
				}
			}
			else
			{
				outgoingCallInfo = activeCallInfoList.FirstOrDefault();
				//Données en correctes quand il n'y a pas d'appel en cours
				if (outgoingCallInfo != null && outgoingCallInfo.Direction == Direction.Outbound)
				{
					string number = outgoingCallInfo.From;
					try
					{
						number = new JCPhoneNumber(number, "").ToE164();
					}
					catch {
					}
					
					outgoingCallInfo.To = number;
				}
			}

			return outgoingCallInfo;
		}
	}
}

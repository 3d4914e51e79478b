/*
 * Helpers for actor phones: a display rank per phone type that depends on whether the owner is a
 * physical or moral actor, creation of a phone linked to another actor's phone, and propagation of
 * a parent phone's number and confidentiality to its linked phones.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
	public class BTPhone
	{
		/// <summary>
		/// For example, Mobile ranks 2 for a physical actor but 3 for a moral actor. Any unmatched
		/// type or owner class returns 999, so it sorts after all known types.
		/// </summary>
		public static int GetTypeRank(int typeSystemId, int ownerClassId)
		{
			if (ownerClassId == ClassIds.Get(typeof(PhysicalActor)))
			{
				if (typeSystemId == PhysicalPhoneSystemIds.Domicile)
				{
					return 0;
				}
				else if (typeSystemId == PhysicalPhoneSystemIds.Office)
				{
					return 1;
				}
				else if (typeSystemId == PhysicalPhoneSystemIds.Mobile)
				{
					return 2;
				}
				else if (typeSystemId == PhysicalPhoneSystemIds.Fax)
				{
					return 3;
				}
				else if (typeSystemId == PhysicalPhoneSystemIds.OfficeFax)
				{
					return 4;
				}
				else if (typeSystemId == PhysicalPhoneSystemIds.Residence)
				{
					return 5;
				}
				else if (typeSystemId == PhysicalPhoneSystemIds.Other)
				{
					return 6;
				}
			}
			else if (ownerClassId == ClassIds.Get(typeof(MoralActor)))
			{
				if (typeSystemId == MoralPhoneSystemIds.Phone)
				{
					return 0;
				}
				else if (typeSystemId == MoralPhoneSystemIds.Fax)
				{
					return 1;
				}
				else if (typeSystemId == MoralPhoneSystemIds.TollFreeNumber)
				{
					return 2;
				}
				else if (typeSystemId == MoralPhoneSystemIds.Mobile)
				{
					return 3;
				}
				else if (typeSystemId == MoralPhoneSystemIds.Other)
				{
					return 4;
				}
			}
			return 999;
		}

		/// <summary>
		/// The new phone is not saved here. ParentId records the source phone so that
		/// UpdateLinkedPhones can later find it. A moral Fax type maps to the physical OfficeFax
		/// type, and every other type maps to Office.
		/// </summary>
		public static Phone CreateLinkedPhone(Phone phoneToLink, Actor newPhoneActor)
		{
			Context context = newPhoneActor.Context;


			Phone linkedAddress = new Phone(newPhoneActor, context);
			linkedAddress.Number = phoneToLink.Number;
			linkedAddress.Rank = newPhoneActor.Addresses.NextRank();
			if (phoneToLink.Type.SystemId == MoralPhoneSystemIds.Fax)
				linkedAddress.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(linkedAddress.ListTypeName, PhysicalPhoneSystemIds.OfficeFax, context, true);
			else
				linkedAddress.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(linkedAddress.ListTypeName, PhysicalPhoneSystemIds.Office, context, true);
			linkedAddress.ParentId = phoneToLink.Id;
			linkedAddress.LinkIsDirty = false;
			linkedAddress.IsConfidential = phoneToLink.IsConfidential;
			return linkedAddress;
		}

		/// <summary>
		/// Linked phones are found by ParentId equal to the parent's Id and saved one by one. The
		/// loop stops at the first failed save and returns that status, while earlier saves remain.
		/// With no linked phones the result is Success.
		/// </summary>
		public static Status UpdateLinkedPhones(Phone parentPhone)
		{
			Status result = Status.Success;

			PhoneCollection linkedAddressesPublic = new PhoneCollection(parentPhone.Context);
			linkedAddressesPublic.Load(new Criterion(BusinessEntity.Phone, PhoneAttributes.ParentId, parentPhone.Id, Criterion.Operators.Equal), 0, 0);

			foreach (Phone linkedPhone in linkedAddressesPublic)
			{
				UpdateLinkedPhone(parentPhone, linkedPhone);
				result = linkedPhone.Save();
				if (result != Status.Success)
					break;
			}
			return result;
		}

		/// <summary>
		/// Only the number and confidentiality follow the parent; type and rank are left unchanged.
		/// </summary>
		private static void UpdateLinkedPhone(Phone parentPhone, Phone linkedPhone)
		{
			linkedPhone.Number = parentPhone.Number;
			linkedPhone.LinkIsDirty = false;
			linkedPhone.IsConfidential = parentPhone.IsConfidential;
		}

	}
}

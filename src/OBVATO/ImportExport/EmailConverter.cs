	/*
	 * Converts email addresses between the DCEmail data contract and the Email business object, in
	 * both directions. New emails are built under an Actor parent, and existing ones are loaded by
	 * id. Import copies rank, address and type. If the finished email fails IsValid, import adds a
	 * warning and reports failure.
	 */
	using System;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.DataContracts;
	using OBVATO.Classes;
namespace OBVATO.ImportExport
{
	public class EmailConverter : ObjectConverter<DCEmail, Email>
	{
		public EmailConverter(ConverterContext context): base(context)
		{
		}
		protected override Email CreateObject(DCEmail dcEmail, BusinessObject parent)
		{
			// The as cast passes null to the constructor when the parent is not an Actor.
			return new Email(parent as Actor, Context);
		}
		protected override DCEmail CreateObject(Email businessObject)
		{
			return new DCEmail();
		}
		protected override bool DoConvert(DCEmail dcEmail, Email email, BusinessObject parent)
		{
			bool convertSucceeded = base.DoConvert(dcEmail, email, parent);
			email.Rank = dcEmail.Rank;
			email.Address = dcEmail.Address;
			email.Type = ConvertHelpers.ConvertLocalizableString(
				dcEmail.TypeSystemId, email.ListTypeName, Context);
			// The check runs only after rank, address and type are assigned. A failed check keeps
			// those values, attaches a warning to the email's actor and turns the result false,
			// even when the base conversion returned true.
			if (!email.IsValid())
			{
				ConvertHelpers.AddNotification(email.Actor, NotificationLevel.Warning, ImportExportStrings.EmailNotValid, dcEmail.Address);
				convertSucceeded = false;
			}
			return convertSucceeded;
		}
		protected override Email LoadObject(int id)
		{
			return Singleton<EmailCreator>.Instance.Create(id ,Context);
		}
		protected override void DoConvert(Email email, DCEmail dcEmail)
		{
			base.DoConvert(email, dcEmail);
			dcEmail.Rank = email.Rank;
			// An email with no type leaves TypeSystemId at whatever the new contract holds.
			if (email.Type != null)
			{
				dcEmail.TypeSystemId = email.Type.SystemId;
			}
			dcEmail.Address = email.Address;
		}
	}
}

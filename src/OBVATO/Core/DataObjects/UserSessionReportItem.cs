/*
 * Gives typed, read-only access to one row of a user session report held in the attribute
 * collection passed to the base class. Each property reads its UserSessionReportAttributes key
 * from Attributes and converts it with CastTo on every access.
 */
using System;

using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
	public class UserSessionReportItem : BaseReportItem
	{
		public UserSessionReportItem(JCAttributeCollection attributes, Context context)
			: base(attributes, context) { }

		public bool SessionClosed
		{
			get { return Attributes[UserSessionReportAttributes.SessionClosed].CastTo<bool>(); }
		}

		/// <summary>
		/// SessionLastTouch, SessionLoginTime and UserActorId ask CastTo for nullable types, while
		/// SessionClosed asks for a plain bool.
		/// </summary>
		public DateTime? SessionLastTouch
		{
			get { return Attributes[UserSessionReportAttributes.SessionLastTouch].CastTo<DateTime?>(); }
		}

		public DateTime? SessionLoginTime
		{
			get { return Attributes[UserSessionReportAttributes.SessionLoginTime].CastTo<DateTime?>(); }
		}

		public string SessionUserCode
		{
			get { return Attributes[UserSessionReportAttributes.SessionUserCode].CastTo<string>(); }
		}

		public string AppName
		{
			get { return Attributes[UserSessionReportAttributes.AppName].CastTo<string>(); }
		}

		public int? UserActorId
		{
			get { return Attributes[UserSessionReportAttributes.UserActorId].CastTo<int?>(); }
		}

		public string UserActorName
		{
			get { return Attributes[UserSessionReportAttributes.UserActorName].CastTo<string>(); }
		}

		public string IpAddress
		{
			get { return Attributes[UserSessionReportAttributes.IpAddress].CastTo<string>(); }
		}
	}
}

/*
 * Expands user logins into report rows, one row per role linked to each login, while updating a
 * progress object and honouring cancellation. For each login it loads the role links by login id.
 * The first role completes a row built from the login's data, and further roles add rows carrying
 * only the actor id and profile. Progress details give an estimated remaining time at most once
 * per second.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Diagnostics.SysConfig;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers.Diagnostic;
using OBVATO.Utilities.Types.Progression;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Core.BusinessTools
{
    public class BTUserLoginReport
    {
		/// <summary>
		/// Returns null, not a partial list, when cancellation is requested before or during the
		/// loop. The userLogins sequence is enumerated three times: two Count calls and the
		/// foreach.
		/// </summary>
		public static List<BTUserLoginReportItem> GetJCUserLoginDetailedReport(Context context, IEnumerable<UserLoginReportItem> userLogins, JCProgress progress, CancellationToken cancelReport)
		{
			var counter = 0;
			var maxActorCount = userLogins.Count();
			progress.Description = GetProgressDescription(default(int), maxActorCount);

			if (cancelReport.IsCancellationRequested)
				return null;

			progress.Maximum = userLogins.Count();
			progress.Value = 0;

			var result = new List<BTUserLoginReportItem>();

			DateTime lastUICheck = DateTime.Now;
			DateTime beginTime = DateTime.Now;
			foreach (var userLogin in userLogins)
			{
				if (cancelReport.IsCancellationRequested)
					return null;

				// Throttles the details text to once per second. A zero Value is skipped because
				// it is the divisor of the estimate, and lastUICheck is only reset when the text
				// is written.
				if (DateTime.Now - lastUICheck >= TimeSpan.FromSeconds(1))
				{
					if (progress.Value != 0)
					{
						// Remaining time is (Maximum - Value) / Value × elapsed. With Maximum 100,
						// Value 25 and 50 s elapsed, that is 75 / 25 × 50 = 150 s, shown as
						// 0:02:30.
						progress.Details = string.Format("Terminé dans approx.\n{0}\nTemps écoulé.\n{1}",
							TimeSpan.FromSeconds(((progress.Maximum - (double)progress.Value) / (double)progress.Value) * (DateTime.Now - beginTime).TotalSeconds).ToString("h\\:mm\\:ss"),
							(DateTime.Now - beginTime).ToString("h\\:mm\\:ss"));

						lastUICheck = DateTime.Now;
					}
				}

				var reportByUser = new List<BTUserLoginReportItem>();
				var reportItem = new BTUserLoginReportItem(userLogin);
				var roles = new RoleLinkCollection(context);

				// A login whose role load fails or that has no roles adds no row to the result.
				if (roles.Load(new Criterion(CoreLoginEntity.RoleLink, RoleLinkAttributes.UserLoginId, userLogin.Id)) == Status.Success)
				{
					foreach (var role in roles)
					{
						// Profile is still empty only for the first role, so that role fills the
						// fully populated item.
						if (string.IsNullOrEmpty(reportItem.Profile))
						{
							reportItem.Profile = role.Role.Name.Value;
							reportByUser.Add(reportItem);
						}
						else
						{
							var user = new BTUserLoginReportItem();
							user.ActorId = reportItem.ActorId;
							user.Profile = role.Role.Name.Value;
							reportByUser.Add(user);
						}
					}
				}

				result.AddRange(reportByUser);

				// The counter is read before it is incremented, so the description shows the
				// number of logins finished before this one.
				progress.Description = GetProgressDescription(counter++, maxActorCount);
				progress.Value++;
			}

			return result;
		}

		protected static string GetProgressDescription(int currentActorCount = 0, int maxActorCount = 0)
		{
			return string.Format(CoreStrings.UserLoginClassTypeName + ":({0}/{1})",
				currentActorCount, maxActorCount);
		}
	}

	/// <summary>
	/// One report row: a user's actor data and a single role name as Profile.
	/// </summary>
	public class BTUserLoginReportItem
	{
		public BTUserLoginReportItem()
		{ }

		public BTUserLoginReportItem(UserLoginReportItem reportItem)
		{
			ActorId = reportItem.UserActorId;
			Name = reportItem.UserActorName;
			UserCode = reportItem.UserCode;
			Address = reportItem.UserActorAddress;
			City = reportItem.UserActorCity;
			// The actor type is stored as display text, not as the enum value.
			ActorType = GetEnumDescription(reportItem.UserActorType);
		}

		public int ActorId { get; set; }
		public string Name { get; set; }
		public string ActorType { get; set; }
		public string UserCode { get; set; }
		public string Address { get; set; }
		public string City { get; set; }
		public string Profile { get; set; }

		/// <summary>
		/// Returns the field's Description attribute text, or the enum name when that attribute is
		/// absent or empty. Returns an empty string when no field matches the value's name, as for
		/// a value that is not a named member.
		/// </summary>
		private string GetEnumDescription(Enum enumaration)
		{
			var fieldInfo = enumaration.GetType().GetField(enumaration.ToString());

			if (fieldInfo != null)
			{
				var descriptionAttributes = fieldInfo.GetCustomAttributes(false).FirstOrDefault(x => x is System.ComponentModel.DescriptionAttribute) as System.ComponentModel.DescriptionAttribute;
				return (descriptionAttributes == null || string.IsNullOrEmpty(descriptionAttributes.Description)) ? enumaration.ToString() : descriptionAttributes.Description;
			}

			return string.Empty;
		}
	}
}

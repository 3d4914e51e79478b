/*
 * Gives typed, read-only access to one row of an aging report held in the attribute collection
 * passed to the base class. Each property looks up its TECAgingReportAttributes key in Attributes
 * and converts the value with CastTo, so every read goes back to the collection and nothing is
 * cached on the object. The only two members not read from Attributes are EmployeeRef and
 * MatterRef, which the caller sets.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
	public class TECAgingReportItem : BaseReportItem
	{
		public TECAgingReportItem(JCAttributeCollection attributes, Context context)
			: base(attributes, context) { }


		/// <summary>
		/// Returns the same values as the Aging_ properties, but the bucket is picked by key at run
		/// time. The key is not limited to the Aging_ members: whatever value is stored under it is
		/// converted to decimal.
		/// </summary>
		public decimal GetAgingByAttribute(TECAgingReportAttributes attribute)
		{
			return Attributes[attribute].CastTo<decimal>();
		}

		public int ClientId
		{
			get { return Attributes[TECAgingReportAttributes.ClientId].CastTo<int>(); }
		}

		public string ClientName
		{
			get { return Attributes[TECAgingReportAttributes.ClientName].CastTo<string>(); }
		}

		public string ClientNumber
		{
			get { return Attributes[TECAgingReportAttributes.ClientNumber].CastTo<string>(); }
		}

		public int ERCId
		{
			get { return Attributes[TECAgingReportAttributes.ERCId].CastTo<int>(); }
		}

		public string ERCName
		{
			get { return Attributes[TECAgingReportAttributes.ERCName].CastTo<string>(); }
		}

		public int ERDId
		{
			get { return Attributes[TECAgingReportAttributes.ERDId].CastTo<int>(); }
		}

		public string ERDName
		{
			get { return Attributes[TECAgingReportAttributes.ERDName].CastTo<string>(); }
		}

		public int EmployeeId
		{
			get { return Attributes[TECAgingReportAttributes.EmployeeId].CastTo<int>(); }
		}

		/// <summary>
		/// Not read from Attributes: it stays null until assigned, and it is not kept in step with
		/// EmployeeId.
		/// </summary>
		public Actor EmployeeRef { get; set; }

		public string EmployeeName
		{
			get { return Attributes[TECAgingReportAttributes.EmployeeName].CastTo<string>(); }
		}

		public int MatterId
		{
			get { return Attributes[TECAgingReportAttributes.MatterId].CastTo<int>(); }
		}

		/// <summary>
		/// Like EmployeeRef, this is a plain stored reference that stays null until set, and it is
		/// separate from MatterId.
		/// </summary>
		public Matter MatterRef { get; set; }

		public string MatterDescription
		{
			get { return Attributes[TECAgingReportAttributes.MatterDescription].CastTo<string>(); }
		}

		public string MatterNumber
		{
			get { return Attributes[TECAgingReportAttributes.MatterNumber].CastTo<string>(); }
		}

		public string Facturation
		{
			get { return Attributes[TECAgingReportAttributes.Facturation].CastTo<string>(); }
		}

		/// <summary>
		/// Aging_0 to Aging_9 each read their own key and are converted to decimal on every access.
		/// </summary>
		public decimal Aging_0
		{
			get { return Attributes[TECAgingReportAttributes.Aging_0].CastTo<decimal>(); }
		}

		public decimal Aging_1
		{
			get { return Attributes[TECAgingReportAttributes.Aging_1].CastTo<decimal>(); }
		}

		public decimal Aging_2
		{
			get { return Attributes[TECAgingReportAttributes.Aging_2].CastTo<decimal>(); }
		}

		public decimal Aging_3
		{
			get { return Attributes[TECAgingReportAttributes.Aging_3].CastTo<decimal>(); }
		}

		public decimal Aging_4
		{
			get { return Attributes[TECAgingReportAttributes.Aging_4].CastTo<decimal>(); }
		}

		public decimal Aging_5
		{
			get { return Attributes[TECAgingReportAttributes.Aging_5].CastTo<decimal>(); }
		}

		public decimal Aging_6
		{
			get { return Attributes[TECAgingReportAttributes.Aging_6].CastTo<decimal>(); }
		}

		public decimal Aging_7
		{
			get { return Attributes[TECAgingReportAttributes.Aging_7].CastTo<decimal>(); }
		}

		public decimal Aging_8
		{
			get { return Attributes[TECAgingReportAttributes.Aging_8].CastTo<decimal>(); }
		}

		public decimal Aging_9
		{
			get { return Attributes[TECAgingReportAttributes.Aging_9].CastTo<decimal>(); }
		}

		/// <summary>
		/// Read as stored under its own key; it is not added up from Aging_0 to Aging_9 here, so
		/// this class does nothing if the two disagree.
		/// </summary>
		public decimal AgingTotal
		{
			get { return Attributes[TECAgingReportAttributes.AgingTotal].CastTo<decimal>(); }
		}

		public decimal FeeTotal
		{
			get { return Attributes[TECAgingReportAttributes.FeeTotal].CastTo<decimal>(); }
		}

		public decimal OutlayTotal
		{
			get { return Attributes[TECAgingReportAttributes.OutlayTotal].CastTo<decimal>(); }
		}

		/// <summary>
		/// The int id and the string identifier are two separate attributes, read and converted
		/// independently.
		/// </summary>
		public int InfoBureauId
		{
			get { return Attributes[TECAgingReportAttributes.InfoBureauId].CastTo<int>(); }
		}

		public string InfoBureauIdentifiant
		{
			get { return Attributes[TECAgingReportAttributes.InfoBureauIdentifiant].CastTo<string>(); }
		}
	}
}

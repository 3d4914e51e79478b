/*
 * Wraps one row of a document report as typed read-only properties. Each property looks up its
 * value by a JaltetroDocReportAttributes key in the Attributes collection inherited from
 * BaseReportItem, then converts it with the CastTo extension. Nothing is cached, so every read
 * repeats the lookup and the conversion. The class keeps no state of its own, and the attributes
 * the base holds at the moment of reading decide each result.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataObjects
{
	public class JaltetroDocReportItem : BaseReportItem
	{
		/// <summary>
		/// Passes both arguments straight to the base constructor; this class adds no fields of its
		/// own to set up.
		/// </summary>
		public JaltetroDocReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
		{
		}

		/// <summary>
		/// Properties typed as plain int, or long for FileSize, ask CastTo for a non-nullable
		/// value, while nullable ones such as FolderId leave the result able to hold null; the
		/// chosen type fixes what callers must handle.
		/// </summary>
		public int MatterId => Attributes[JaltetroDocReportAttributes.MatterId].CastTo<int>();
		public int MatterClassId => Attributes[JaltetroDocReportAttributes.MatterClassId].CastTo<int>();
		public string MatterNumber => Attributes[JaltetroDocReportAttributes.MatterNumber].CastTo<string>();
		public string MatterDescription => Attributes[JaltetroDocReportAttributes.MatterDescription].CastTo<string>();		
		public string InfoBureauName => Attributes[JaltetroDocReportAttributes.InfoBureauName].CastTo<string>();
		public string FileName => Attributes[JaltetroDocReportAttributes.FileName].CastTo<string>();
		/// <summary>
		/// Each date property asks for DateTime?, so the result type can carry an absent date as
		/// null rather than as a default date.
		/// </summary>
		public DateTime? FileDate => Attributes[JaltetroDocReportAttributes.FileDate].CastTo<DateTime?>();
		public DateTime? DateRef => Attributes[JaltetroDocReportAttributes.DateRef].CastTo<DateTime?>();
		public long FileSize => Attributes[JaltetroDocReportAttributes.FileSize].CastTo<long>();
		public int? FolderId => Attributes[JaltetroDocReportAttributes.FolderId].CastTo<int?>();
		public string FolderName => Attributes[JaltetroDocReportAttributes.FolderName].CastTo<string>();
		public string VirtualType => Attributes[JaltetroDocReportAttributes.VirtualType].CastTo<string>();
		public string ActivityDescription => Attributes[JaltetroDocReportAttributes.ActivityDescription].CastTo<string>();
		/// <summary>
		/// The property name drops the Date suffix of its key ActivityStartDate; ChatStart below
		/// does the same with ChatStartDate.
		/// </summary>
		public DateTime? ActivityStart => Attributes[JaltetroDocReportAttributes.ActivityStartDate].CastTo<DateTime?>();

		public int ActivityId => Attributes[JaltetroDocReportAttributes.ActivityId].CastTo<int>();

		public string ChatTitleObject => Attributes[JaltetroDocReportAttributes.ChatTitleObject].CastTo<string>();
		public DateTime? ChatStart => Attributes[JaltetroDocReportAttributes.ChatStartDate].CastTo<DateTime?>();

		public int ObjectClassId => Attributes[JaltetroDocReportAttributes.ObjectClassId].CastTo<int>();
		public string ObjectClassName => Attributes[JaltetroDocReportAttributes.ObjectClassName].CastTo<string>();
		/// <summary>
		/// Reads the ClientName key, so the property name and the key name differ.
		/// </summary>
		public string ClientActorName => Attributes[JaltetroDocReportAttributes.ClientName].CastTo<string>();
		public string ExtensionIcon => Attributes[JaltetroDocReportAttributes.ExtensionIcon].CastTo<string>();
		public string ExtensionName => Attributes[JaltetroDocReportAttributes.ExtensionName].CastTo<string>();
		public string ExtensionDefaultIcon => Attributes[JaltetroDocReportAttributes.ExtensionDefaultIcon].CastTo<string>();

		public bool IsLocked => Attributes[JaltetroDocReportAttributes.IsLocked].CastTo<bool>();
		/// <summary>
		/// Read from the LockActorId key although named as a user id; IsLocked above comes from its
		/// own key and is not derived from this value.
		/// </summary>
		public int? LockUserId => Attributes[JaltetroDocReportAttributes.LockActorId].CastTo<int?>();

		public string MsgFrom => Attributes[JaltetroDocReportAttributes.MsgFrom].CastTo<string>();
		public string MsgTo => Attributes[JaltetroDocReportAttributes.MsgTo].CastTo<string>();
		public string MsgCc => Attributes[JaltetroDocReportAttributes.MsgCc].CastTo<string>();
		public string MsgSubject => Attributes[JaltetroDocReportAttributes.MsgSubject].CastTo<string>();
		public DateTime? MsgDate => Attributes[JaltetroDocReportAttributes.MsgDate].CastTo<DateTime?>();
		/// <summary>
		/// Converts to bool? and then flattens it, so callers always get true or false: null
		/// becomes false through GetValueOrDefault, and true stays true.
		/// </summary>
		public bool MsgAttachement => Attributes[JaltetroDocReportAttributes.MsgAttachement].CastTo<bool?>().GetValueOrDefault();

		public DateTime? ReadOn => Attributes[JaltetroDocReportAttributes.ReadOn].CastTo<DateTime?>();


		/// <summary>
		/// Read as long, like FileSize, rather than as int.
		/// </summary>
		public long VersionCount => Attributes[JaltetroDocReportAttributes.VersionCount].CastTo<long>();

		/// <summary>
		/// The Person properties read Actor and Number keys, so PersonId comes from ActorId and
		/// PersonName from ActorName.
		/// </summary>
		public int PersonId => Attributes[JaltetroDocReportAttributes.ActorId].CastTo<int>();
		public string PersonName => Attributes[JaltetroDocReportAttributes.ActorName].CastTo<string>();
		public int PersonNumberDescriptorId => Attributes[JaltetroDocReportAttributes.NumberDescriptorId].CastTo<int>();
		public int PersonNumberDescriptorConfidentialId => Attributes[JaltetroDocReportAttributes.NumberDescriptorConfidentialId].CastTo<int>();
		public string PersonNumberDescriptorName => Attributes[JaltetroDocReportAttributes.NumberDescriptorName].CastTo<string>();
		public string PersonNumberJurisdictionName => Attributes[JaltetroDocReportAttributes.NumberJurisdictionName].CastTo<string>();
		public DateTime? PersonNumberStartDate => Attributes[JaltetroDocReportAttributes.NumberStartDate].CastTo<DateTime?>();
		public DateTime? PersonNumberEndDate => Attributes[JaltetroDocReportAttributes.NumberEndDate].CastTo<DateTime?>();

		/// <summary>
		/// ObjectId, ObjectLabel and ObjectStartDate come from their own keys, separate from
		/// ObjectClassId and ObjectClassName above.
		/// </summary>
		public int ObjectId => Attributes[JaltetroDocReportAttributes.ObjectId].CastTo<int>();
		public string ObjectLabel => Attributes[JaltetroDocReportAttributes.ObjectLabel].CastTo<string>();
		public DateTime? ObjectStartDate => Attributes[JaltetroDocReportAttributes.ObjectStartDate].CastTo<DateTime?>();
	}
}

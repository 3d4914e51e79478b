/*
 * Exposes one chat report row as typed read-only properties. Each property looks up its key in the
 * attribute collection passed to the base constructor and converts it with CastTo on every read,
 * and this class keeps no state of its own. Dates are nullable, while the unread count, matter id
 * and inactive flag use non-nullable types.
 */
using System;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class ChatReportItem : BaseReportItem
    {
        public ChatReportItem(DataAccess.JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }

        public DateTime? LastMessageDate => this.Attributes[ChatReportAttributes.LastMessageDate].CastTo<DateTime?>();
        public int UnreadMessageCount => this.Attributes[ChatReportAttributes.UnreadMessageCount].CastTo<int>();
        public string ParticipantNames => this.Attributes[ChatReportAttributes.ParticipantNames].CastTo<string>();
        public string StartedByName => this.Attributes[ChatReportAttributes.StartedByName].CastTo<string>();
        public DateTime? StartDate => this.Attributes[ChatReportAttributes.StartDate].CastTo<DateTime?>();
        public DateTime? MatterEnd => this.Attributes[ChatReportAttributes.MatterEnd].CastTo<DateTime?>();
        public string MatterNumber => this.Attributes[ChatReportAttributes.MatterNumber].CastTo<string>();
        public string MatterDescription => this.Attributes[ChatReportAttributes.MatterDescription].CastTo<string>();
        /// <summary>
        /// The client and responsible-person properties drop the Name suffix that their attribute
        /// keys carry, so MatterClient reads MatterClientName and so on.
        /// </summary>
        public string MatterClient => this.Attributes[ChatReportAttributes.MatterClientName].CastTo<string>();
        public string MatterResponsible => this.Attributes[ChatReportAttributes.MatterResponsibleName].CastTo<string>();
        public string MatterClientResponsible => this.Attributes[ChatReportAttributes.MatterClientResponsibleName].CastTo<string>();
        /// <summary>
        /// Unlike the nullable dates above, the matter id is a plain int, so this row gives no null
        /// marker for a missing matter.
        /// </summary>
        public int MatterId => this.Attributes[ChatReportAttributes.MatterId].CastTo<int>();
        public string TitleObject => this.Attributes[ChatReportAttributes.TitleObject].CastTo<string>();
        public bool UserInactive => this.Attributes[ChatReportAttributes.UserInactive].CastTo<bool>();
    }
}

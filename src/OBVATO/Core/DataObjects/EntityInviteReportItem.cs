/*
 * Wraps one entity-invite report row. The constructor stores the relations value as a string
 * array. Every other property reads its attribute from the underlying collection each time it is
 * accessed, converting with CastTo or an as-cast.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class EntityInviteReportItem : ActorMatterBaseReportItem
    {
        private const string c_SearchStringSeparator = "^";
        private const int c_NumPredetermineColumns = 2;

        public EntityInviteReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
            // The as-cast yields null when the stored relations value is not a string array.
            // RelationsIds reads the same attribute as an int array.
            RelationsTypeIds = Attributes[EntityInviteReportAttributes.RelationsIds] as string[];
        }

        #region public properties

        /// <summary>
        /// Reading this property does not cache the value, so later changes to Attributes are
        /// reflected on the next read.
        /// </summary>
        public int ActorId => Attributes[EntityInviteReportAttributes.ActorId].CastTo<int>();

        public string ActorName => Attributes[EntityInviteReportAttributes.ActorName].CastTo<string>();

        public int MatterId => Attributes[EntityInviteReportAttributes.MatterId].CastTo<int>();

        public int[] ClassificationDefIds => Attributes[EntityInviteReportAttributes.RelationsClassDefIds].CastTo<int[]>();

        public int[] RelationsIds => Attributes[EntityInviteReportAttributes.RelationsIds] as int[];

        /// <summary>
        /// Returns null instead of throwing when the value is not an int array.
        /// </summary>
        public int[] RelationsTypes => Attributes[EntityInviteReportAttributes.RelationsType] as int[];

        /// <summary>
        /// The nullable casts allow invitations with no template or no dates to be represented as
        /// null.
        /// </summary>
        public int? EntityTemplateId => Attributes[EntityInviteReportAttributes.EntityTemplateId].CastTo<int?>();

        public string EntityKey => Attributes[EntityInviteReportAttributes.EntityKey].CastTo<string>();

        public string Email => Attributes[EntityInviteReportAttributes.Email].CastTo<string>();

        public EntityInviteStatus InvitationStatus => Attributes[EntityInviteReportAttributes.InvitationStatus].CastTo<EntityInviteStatus>();

		public DateTime? Start => Attributes[EntityInviteReportAttributes.Start].CastTo<DateTime?>();

		public DateTime? End => Attributes[EntityInviteReportAttributes.End].CastTo<DateTime?>();

        #endregion
    }
}

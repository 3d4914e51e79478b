/*
 * Wraps one user login report row. Typed properties read their keys from the base class's
 * attribute collection and convert them with CastTo on each access. Two computed flags build on
 * those properties rather than reading the collection directly: the lawyer flag depends on
 * UserActorProperties and the dead flag on UserActorEnd, so a change to either conversion also
 * changes the flag.
 */
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public class UserLoginReportItem : BaseReportItem
    {
        public UserLoginReportItem(DataAccess.JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }

        public int UserActorId => Attributes[UserLoginReportAttributes.UserActorId].CastTo<int>();
        public string UserActorName => Attributes[UserLoginReportAttributes.UserActorName].CastTo<string>();
        public string UserActorAddress => Attributes[UserLoginReportAttributes.UserActorAddress].CastTo<string>();
        public string UserActorCity => Attributes[UserLoginReportAttributes.UserActorCity].CastTo<string>();
        public ActorType UserActorType => Attributes[UserLoginReportAttributes.UserActorType].CastTo<ActorType>();
        public Gender? UserActorGender => Attributes[UserLoginReportAttributes.UserActorGender].CastTo<Gender?>();
        public DateTime? UserActorEnd => Attributes[UserLoginReportAttributes.UserActorEnd].CastTo<DateTime?>();
        public int[] UserActorProperties => Attributes[UserLoginReportAttributes.UserActorProperties].CastTo<int[]>();
        public string UserCode => Attributes[UserLoginReportAttributes.UserCode].CastTo<string>();
        public string AccessTypeCode => Attributes[UserLoginReportAttributes.AccessTypeCode].CastTo<string>();
        public string AccessTypeDescription => Attributes[UserLoginReportAttributes.AccessTypeDescription].CastTo<string>();

        /// <summary>
        /// This is true only when the property-id array contains ActorPropIds.Lawyer. A null array
        /// gives false through ?? instead of throwing, and an empty array gives false because Any
        /// finds nothing.
        /// </summary>
        public bool UserActorIsLawyer => UserActorProperties?.Any(x => x == ActorPropIds.Lawyer) ?? false;
        /// <summary>
        /// An end date earlier than local DateTime.Now at the time of the call marks the actor as
        /// dead, so the result can change between reads. A null end date gives false, and so does
        /// one in the future; for example, an end date of yesterday gives true and one of tomorrow
        /// gives false.
        /// </summary>
        public bool UserActorIsDead => UserActorEnd != null && UserActorEnd < DateTime.Now;
    }
}

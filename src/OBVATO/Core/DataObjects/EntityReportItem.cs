using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataAccess;
using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Read-only report row for one entity. Each property reads its attribute anew from the
    /// inherited Attributes, keyed by EntityReportAttributes. EntityType and EntityState are read
    /// as int and then cast to the enum. A C# enum cast does not check the value, so an integer
    /// with no named member passes through unchanged. Start and End are nullable, so either bound
    /// of the update window can be null.
    /// </summary>
    public class EntityReportItem : BaseReportItem
    {
        #region Constructors
        /// <summary>
        /// Only forwards the attributes and context to the base class.
        /// </summary>
        public EntityReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// The name of the application environment.
        /// </summary>
        public string AppEnvName => Attributes[EntityReportAttributes.AppEnvName].CastTo<string>();

        /// <summary>
        /// The internal name of the entity.
        /// </summary>
        public string InternalName => Attributes[EntityReportAttributes.InternalName].CastTo<string>();

        /// <summary>
        /// The key of the entity.
        /// </summary>
        public string Key => Attributes[EntityReportAttributes.Key].CastTo<string>();

        /// <summary>
        /// The name of the entity.
        /// </summary>
        public string Name => Attributes[EntityReportAttributes.Name].CastTo<string>();

        /// <summary>
        /// The user name of the owner of the entity.
        /// </summary>
        public string OwnerUserName => Attributes[EntityReportAttributes.OwnerUserName].CastTo<string>();

        /// <summary>
        /// The version of the entity.
        /// </summary>
        public string Version => Attributes[EntityReportAttributes.Version].CastTo<string>();

        /// <summary>
        /// Indicates whether the entity is a managing entity.
        /// </summary>
        public bool IsManagingEntity => Attributes[EntityReportAttributes.IsManagingEntity].CastTo<bool>();

        /// <summary>
        /// The ID of the parent entity.
        /// </summary>
        public int ParentId => Attributes[EntityReportAttributes.ParentId].CastTo<int>();

        /// <summary>
        /// The name of the parent entity.
        /// </summary>
        public string ParentName => Attributes[EntityReportAttributes.ParentName].CastTo<string>();

        /// <summary>
        /// The type of the entity.
        /// </summary>
        public EntityType EntityType => (EntityType)Attributes[EntityReportAttributes.EntityType].CastTo<int>();

        /// <summary>
        /// The version to be updated.
        /// </summary>
        public string UpdateVersion => Attributes[EntityReportAttributes.UpdateVersion].CastTo<string>();

        /// <summary>
        /// The state of the entity.
        /// </summary>
        public EntityState EntityState => (EntityState)Attributes[EntityReportAttributes.EntityState].CastTo<int>();

        /// <summary>
        /// The start time of the entity.
        /// </summary>
        public DateTime? Start => Attributes[EntityReportAttributes.Start].CastTo<DateTime?>();

        /// <summary>
        /// The end time of the entity.
        /// </summary>
        public DateTime? End => Attributes[EntityReportAttributes.End].CastTo<DateTime?>();
        #endregion
    }
}

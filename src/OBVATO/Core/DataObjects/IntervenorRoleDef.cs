/*
 * A business object with three attributes, read through the base Attributes and written with
 * SetAttribute, and stored through a DAIntervenorRoleDef on the context storage. It holds no lazy
 * references: the role is kept only as a classification item id, and the matter types as an array
 * of ids.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Says whether an intervenor role (a classification item) is a reference-person role, and for
    /// which matter types (system ids; -1 the generic entry, null or empty every type).
    /// </summary>
    public class IntervenorRoleDef : BusinessObject
    {
        public IntervenorRoleDef(Context context = null) : base(context)
        {
        }

        public IntervenorRoleDef(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public IntervenorRoleDef(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIntervenorRoleDef(Context.Storage);
        }

        #region Properties

        public int RoleClassItemId
        {
            // Only the id of the role's classification item is held; nothing loads the item itself
            // from here.
            get { return Attributes[IntervenorRoleDefAttributes.RoleClassItemId].CastTo<int>(); }
            set { SetAttribute(IntervenorRoleDefAttributes.RoleClassItemId, value); }
        }

        public bool IsReference
        {
            get { return Attributes[IntervenorRoleDefAttributes.IsReference].CastTo<bool>(); }
            set { SetAttribute(IntervenorRoleDefAttributes.IsReference, value); }
        }

        public int[] MatterTypeSystemIds
        {
            // The as cast yields null for a missing value and for any stored type other than
            // int[]. Callers must handle null, which the summary above counts as every matter
            // type.
            get { return Attributes[IntervenorRoleDefAttributes.MatterTypeSystemIds] as int[]; }
            set { SetAttribute(IntervenorRoleDefAttributes.MatterTypeSystemIds, value); }
        }

        #endregion
    }
}

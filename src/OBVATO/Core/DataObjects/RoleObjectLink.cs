/*
 * Holds one row that ties a role to an object, where the object is named only by a class id and an
 * object id, with a flag that turns access into exclusion. The role is read lazily through
 * RoleCreator from the RoleId attribute. The ids and the flag are plain attributes converted on
 * each read, so an unset one reads as 0 or false. Reads and writes go through DARoleObjectLink on
 * the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A role linked to an object (its class and id): the members of the role have access to it,
    /// or, with Exclude, have not.
    /// </summary>
    public class RoleObjectLink : BusinessObject
    {
        private LazyBusinessObject<Role> m_Role;

        public RoleObjectLink(Context context = null) : base(context)
        {
        }

        public RoleObjectLink(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public RoleObjectLink(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The role is not read until Role is first asked for, and RoleId is the attribute it
            // follows.
            m_Role = new LazyBusinessObject<Role>(Singleton<RoleCreator>.Instance, this, RoleObjectLinkAttributes.RoleId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DARoleObjectLink(Context.Storage);
        }

        public int RoleId
        {
            get { return Convert.ToInt32(Attributes[RoleObjectLinkAttributes.RoleId]); }
            set
            {
                if (SetAttribute(RoleObjectLinkAttributes.RoleId, value))
                {
                    // The reset happens only when SetAttribute reports a change, so a loaded role
                    // that still matches is kept and one that belongs to the old id is dropped.
                    m_Role.Reset();
                    NotifyPropertyChanged(nameof(Role));
                }
            }
        }

        public Role Role
        {
            get { return m_Role.Value; }
            set { SetObjectProperty(nameof(Role), m_Role, value); }
        }

        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[RoleObjectLinkAttributes.ObjectClassId]); }
            set { SetAttribute(RoleObjectLinkAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[RoleObjectLinkAttributes.ObjectId]); }
            set { SetAttribute(RoleObjectLinkAttributes.ObjectId, value); }
        }

        /// <summary>
        /// The members of the role are kept out of the object instead.
        /// </summary>
        public bool Exclude
        {
            get { return Convert.ToBoolean(Attributes[RoleObjectLinkAttributes.Exclude]); }
            set { SetAttribute(RoleObjectLinkAttributes.Exclude, value); }
        }
    }
}

/*
 * Collects IntervenorRoleDef objects and has no parent constructor, so it only ever exists as a
 * standalone list. IntervenorRoleDefCreator builds the items, DAIntervenorRoleDef reads them, and
 * InitializeInstance adds nothing.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IntervenorRoleDefCollection : BusinessObjectCollection<IntervenorRoleDef>
    {
        public IntervenorRoleDefCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<IntervenorRoleDef> InstanceCreator
        {
            get { return Singleton<IntervenorRoleDefCreator>.Instance; }
        }

        protected override void InitializeInstance(IntervenorRoleDef instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIntervenorRoleDef(Context.Storage);
        }
    }
}

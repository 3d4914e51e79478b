/*
 * Builds IntervenorRoleDef objects, either loaded by id or wrapped around attributes already read,
 * with no further load.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IntervenorRoleDefCreator : Singleton<IntervenorRoleDefCreator>, IBusinessObjectCreator<IntervenorRoleDef>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public IntervenorRoleDef Create(int id, Context context)
        {
            IntervenorRoleDef item = new IntervenorRoleDef(id, context);
            // Any status but Success gives null, so callers must check for null instead of getting
            // an unloaded object.
            return item.Load() == Status.Success ? item : null;
        }

        public IntervenorRoleDef Create(JCAttributeCollection attributes, Context context)
        {
            return new IntervenorRoleDef(attributes, context);
        }
    }
}

/*
 * Registers an updater with ObjectClassIdUpdaters for data-permission records. It names that
 * entity and the two attributes the updater works on, and a factory lambda builds a
 * DADataPermission for whichever DbStorage the updater is given.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Security;
using OBVATO.Core.Storage;
using OBVATO.Core.Utils;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginRegister : IRegister
    {
        public void Register()
        {
            ObjectClassIdUpdaters.Register(new DataClassIdUpdater((dbStorage) => { return new DADataPermission(dbStorage); },
                                                                    CoreLoginEntity.DataPermission,
                                                                    DataPermissionAttributes.ObjectClassId,
                                                                    DataPermissionAttributes.ObjectId    ));
        }
    }
}

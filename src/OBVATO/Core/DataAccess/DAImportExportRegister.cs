/*
 * Registers, through the IRegister hook, an object-class id updater for the IdMapping entity,
 * giving it a factory that builds a DAIdMapping over a DbStorage, plus the mapping's ObjectClassId
 * and ObjectId attributes.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.DataAccess;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Core.Utils;

namespace OBVATO.Core.DataAccess
{
    public class DAImportExportRegister : IRegister
    {
        public void Register()
        {
            ObjectClassIdUpdaters.Register(new DataClassIdUpdater(delegate (DbStorage x) { return new DAIdMapping(x); },
                                                                  MappingEntity.IdMapping,
                                                                  IdMappingAttributes.ObjectClassId,
                                                                  IdMappingAttributes.ObjectId));
        }
    }
}

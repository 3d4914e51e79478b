/*
 * Registers a class-id updater for the object text value table. The updater gets a factory that
 * builds a DAObjectTextValue on a given DbStorage.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Utils;
using OBVATO.Core.DocGenerator.DataAccess;

namespace OBVATO.Core.DataAccess
{
    public class DADocGeneratorRegister
        : IRegister
    {
        public void Register()
        {
            // The last two arguments name the columns that hold the owning object's class id and
            // object id.
            ObjectClassIdUpdaters.Register(new DataClassIdUpdater(
                                        delegate(DbStorage x)
                                        { return new DAObjectTextValue(x); },
                                        DocGeneratorEntity.ObjectTextValue,
                                        ObjectTextValueAttributes.ObjectClassId,
                                        ObjectTextValueAttributes.ObjectId));

        }
    }
}

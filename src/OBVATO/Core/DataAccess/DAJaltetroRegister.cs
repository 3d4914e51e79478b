/*
 * Registers four object-class-id updaters for the Jaltetro data. Each pairs a factory for a
 * data-access object with an entity and that entity's ObjectClassId and ObjectId attributes.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Utils;

namespace OBVATO.Core.DataAccess
{
	public class DAJaltetroRegister : IRegister
	{
		public void Register()
		{
			// Each lambda builds a new data-access object from whatever the updater passes it, so
			// every call gets its own instance.
			ObjectClassIdUpdaters.Register(new DataClassIdUpdater(x => new DAJaltetroDoc(x), JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, JaltetroDocAttributes.ObjectId));
			ObjectClassIdUpdaters.Register(new DataClassIdUpdater(x => new DAJaltetroMapping(x), JaltetroEntity.JaltetroMapping, JaltetroMappingAttributes.ObjectClassId, JaltetroMappingAttributes.ObjectId));

			ObjectClassIdUpdaters.Register(new DataClassIdUpdater(x => new DAJaltetroFolder(x), JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId, JaltetroFolderAttributes.ObjectId));
			// The indexed document entry pairs IndexedJaltetroDoc attributes with IndexedJaltetroEntity.Doc,
			// separate from the JaltetroDoc entry above.
			ObjectClassIdUpdaters.Register(new DataClassIdUpdater(x => new DAIndexedJaltetroDoc(x), IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId, IndexedJaltetroDocAttributes.ObjectId));
		}
	}
}

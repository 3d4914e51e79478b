/*
 * Registers one object-class-id updater that ties DAClassificationItemLink to
 * ListEntity.ClassificationItemLink and its ObjectClassId and ObjectId attributes.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Utils;

namespace OBVATO.Core.DataAccess
{
	public class DAListRegister : IRegister
	{
		public void Register()
		{
			ObjectClassIdUpdaters.Register(new DataClassIdUpdater(x => new DAClassificationItemLink(x), ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassificationItemLinkAttributes.ObjectId));
		}
	}
}

/*
 * Registers one class-id updater for each of five kinds of record: notes, notifications, metadata,
 * ID numbers and web link statuses. Each updater pairs a factory that builds the record's
 * data-access object from its argument with the entity type and the two attributes that hold the
 * owning object's class id and object id.
 */
using System.Security.Cryptography;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;

using OBVATO.Core.Utils;

using OBVATO.Utilities.Logging;
using OBVATO.Core.Validators;

using OBVATO.Core.DataObjectCache;
using OBVATO.Core.Data;

namespace OBVATO.Core.DataAccess
{
	public class DABusinessRegister : IRegister
	{
		// --- IRegister Members ---

		public void Register()
		{
			ObjectClassIdUpdaters.Register(new DataClassIdUpdater(x => new DANote(x), BusinessEntity.Note, NoteAttributes.ObjectClassId, NoteAttributes.ObjectId));
			ObjectClassIdUpdaters.Register(new DataClassIdUpdater(x => new DANotification(x), BusinessEntity.Notification, NotificationAttributes.ObjectClassId, NotificationAttributes.ObjectId));
			ObjectClassIdUpdaters.Register(new DataClassIdUpdater(x => new DAMetaData(x), BusinessEntity.MetaData, MetaDataAttributes.ObjectClassId, MetaDataAttributes.ObjectId));
			ObjectClassIdUpdaters.Register(new DataClassIdUpdater(x => new DAIdNumber(x), BusinessEntity.IdNumber, IdNumberAttributes.ObjectClassId, IdNumberAttributes.ObjectId));
			ObjectClassIdUpdaters.Register(new DataClassIdUpdater(x => new DAWebLinkStatus(x), BusinessEntity.WebLinkStatus, WebLinkStatusAttributes.ObjectClassId, WebLinkStatusAttributes.ObjectId));
		}
	}
}

/*
 * Static helpers that importers call to carry values from the source context into the destination:
 * translating list values through the ListMapping filled by ListImporter, copying localizable
 * strings, and transferring classification links, notes and metadata. Each helper builds new
 * destination objects instead of reusing source ones, and metadata is deep-copied through a JSON
 * round trip.
 */
using OBVATO.Core;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using Newtonsoft.Json;

namespace OBVATO.ImportExport
{
    class MigrationUtils
    {
        public static LocalizableString GetLocalizableString(string type, LocalizableString sourceLocalizableString, MigrationContext context)
        {
            if (sourceLocalizableString == null)
                return null;

            // do we have a mapping for the source field value list
            var ls_id_to = context.Mappings.ListMapping.Get(type, sourceLocalizableString.Id);
            // Get returns 0 for an absent key, so 0 means the value was never mapped, e.g. a value
            // from a list type ListImporter skips.
            if (ls_id_to == 0)
                return null;

            // retrieve the value list to fill using the mapping
            return LocalizableStringManager.Instance.GetLocalizableString(type, ls_id_to, context.ContextTo);
        }

        public static LocalizableString CopyLocalizableString(string type, LocalizableString sourceLocalizableString, Context contextTo)
        {
            // Passes the source's IsSystem flag and SystemId along with its values, so the new
            // string keeps the system identity.
            return LocalizableStringManager.Instance.CreateLocalisableString(type, sourceLocalizableString.Values, contextTo, sourceLocalizableString.IsSystem, sourceLocalizableString.SystemId);
        }

        public static bool TransfertClassificationItemLink(IClassificableObject parent, ClassificationItemLinkCollection classificationsFrom, MigrationContext context)
        {
            var businessObject = parent as BusinessObject;

            foreach (var classificationFrom in classificationsFrom)
            {
                var category_to = new ClassificationItemLink(context.ContextTo);
                category_to.ClassificationItemId = context.Mappings.ClassificationItemMapping.Get(classificationFrom.ClassificationItemId);
                // The first item without a mapping ends the transfer with false; links added
                // before it remain in parent.Classifications.
                if (category_to.ClassificationItemId == 0)
                {
                    return false;
                }

                category_to.Rank = classificationFrom.Rank;

                parent.Classifications.Add(category_to);
            }

            return true;
        }

        public static void TransfertNotes(NoteCollection notesFrom, NoteCollection notesTo, BusinessObject relatedObject)
        {
            foreach (var noteFrom in notesFrom)
            {
                // Each source note becomes a new Note in the related object's context; nothing is
                // matched against notesTo, so a second call adds the notes again.
                var note_To = new Note(relatedObject, relatedObject.Context);
                note_To.Value = noteFrom.Value;
                note_To.Date = noteFrom.Date;
                notesTo.Add(note_To);
            }
        }

        public static void TransfertMetadata(MetaDataCollection from, MetaDataCollection to)
        {
            foreach (var metaDataFrom in from.Where(x => x.MetaDataObject != null))
            {
                // Destination metadata is matched by its MetaDataObject's TypeName; a match is
                // overwritten, otherwise a new MetaData is added, and sources with no
                // MetaDataObject are skipped.
                var metaDataTo = to.FirstOrDefault(x => x.MetaDataObject != null && x.MetaDataObject.TypeName == metaDataFrom.MetaDataObject.TypeName);
                if (metaDataTo == null)
                {
                    metaDataTo = new MetaData(to.Context);
                    to.Add(metaDataTo);
                }

                metaDataTo.ObjectClassId = metaDataFrom.ObjectClassId;
                metaDataTo.MetaDataObject = CloneBaseMetaData(metaDataFrom.MetaDataObject);
            }
        }

        public static BaseMetaData CloneBaseMetaData(BaseMetaData metadata)
        {
            if (metadata == null)
                return null;

            // The JSON round trip gives the destination its own object graph instead of the source
            // instance; MetaDataConverter is supplied to read the JSON back as BaseMetaData.
            return JsonConvert.DeserializeObject<BaseMetaData>(JsonConvert.SerializeObject(metadata),
                new JsonConverter[] {
                    new MetaDataConverter() }
                );
        }
    }
}

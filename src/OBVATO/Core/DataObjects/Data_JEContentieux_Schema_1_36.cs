/*
 * Declares version 1.36 of the "data_je_contentieux" schema, parented to 1.35, whose migration
 * runs several data steps in order and stops at the first failure. It adds a "Deleted" matter type
 * with system id 24 and a number expression for matters of that type. When the officer item
 * exists, it adds officer titles and corrects English labels under it. Then, inside one storage
 * transaction, it moves classification links from the ClientMatter class to ClientBO: item links
 * move from each matter to its client, and each affected client is refreshed and synced into its
 * indexed record.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_36 : Schema
    {
        public Data_JEContentieux_Schema_1_36() : base("data_je_contentieux")
        {
            AddParent(nameof(Data_JEContentieux_Schema_1_35));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_36(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            var status = Status.Success;

            Singleton<LocalizableStringManager>.Instance.ResetStringList("classification_item_value", context);

            var definition = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes);
            var item = Data_JEContentieux_Schema_1_0.CreateClassificationItem(new ClassificationItemCreatorHelper("", "Supprimé", "Deleted", 24), context, null, definition, true);
            status = item.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the MatterTypesClassification - " + item.Value.Values[OBVATO.Classes.ClassificationStandardNames.Fr]);
                return status;
            }

            // Deleted matters get their own numbering, which applies to the Matter class when its
            // matter-types item has system id 24, the Deleted item created just above. The office
            // comes from the context.
            status = new NumberExpression(context)
            {
                Name = "DossierSupprimé",
                Expression = "XXXX-{SequenceDossier:5,0}",
                ObjectClassId = ClassIds.Get(typeof(Matter)),
                ClassDefSystemId = ClassificationSystemIds.MatterTypes,
                ClassItemSystemId = 24,
                Comment = "Numérotation des dossiers supprimés",
                InfoBureauRef = context.GetCurrentInfoBureau()
            }.Save();
            if (status != Status.Success)
            {
                Log.Error("Unable to create the number expression for deleted matters");
                return status;
            }

            // The officer item is looked up by system id 2 in titles-and-functions. When it is
            // missing, both officer steps are skipped and the migration goes on to the link moves.
            var officerItem = BTClassification.GetClassificationItemBySystemId(2, ClassificationSystemIds.TitlesAndFunctions, context);
            if (officerItem != null)
            {
                status = AddNewOfficerTitles(officerItem);
                if (status != Status.Success)
                    return status;

                // fix english version
                status = FixEnglishVersions(officerItem);
                if (status != Status.Success)
                    return status;
            }

            // Both link moves run inside one Transaction call, and the lambda returns early with
            // the failing save status. The outer status takes whatever Transaction reports, and
            // the two false arguments are passed through unchanged.
            status = context.Storage.Transaction(() =>
            {
                var status = Status.Success;

                var clsDefLinks = new ClassificationDefLinkCollection(context);
                // Definition links whose object class is ClientMatter are loaded with 0 and 0 as
                // the paging arguments and re-pointed to ClientBO. The collection is saved only
                // when at least one link was found.
                clsDefLinks.Load(new Criterion(ListEntity.ClassificationDefLink, ClassificationDefLinkAttributes.ObjectClassId, ClassIds.Get(typeof(ClientMatter))), 0, 0);
                if (clsDefLinks.Count > 0)
                {
                    foreach (var clsDefLink in clsDefLinks)
                    {
                        clsDefLink.ObjectClassId = ClassIds.Get(typeof(ClientBO));
                    }
                    status = clsDefLinks.Save();
                    if (status != Status.Success)
                        return status;
                }

                var clsItemLinks = new ClassificationItemLinkCollection(context);
                clsItemLinks.Load(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(ClientMatter))), 0, 0);
                if (clsItemLinks.Count > 0)
                {
                    var clients = new Dictionary<int, ClientBO>();
                    // Each item link is resolved to its matter. Links whose object is not a
                    // ClientMatter, or whose matter has no client, keep their old object and
                    // class. Any other link is moved to the client: for example, a link on matter
                    // 40 whose client has id 7 becomes object 7 with that client's class id.
                    foreach (var clsItemLink in clsItemLinks)
                    {
                        if (Singleton<MatterCreator>.Instance.Create(clsItemLink.ObjectId, context) is ClientMatter matter && matter.ClientRef is not null)
                        {
                            var client = matter.ClientRef;
                            // Clients are keyed by id, so a client shared by several matters is
                            // refreshed and synced only once.
                            clients[client.Id] = client;

                            clsItemLink.ObjectId = client.Id;
                            clsItemLink.ObjectClassId = client.ClassId;
                        }
                    }

                    status = clsItemLinks.Save();
                    if (status != Status.Success)
                        return status;

                    // refresh index client
                    foreach (var client in clients.Values)
                    {
                        // refresh qith storage updated values
                        client.Refresh();

                        (Singleton<IndexedClientCreator>.Instance.Create(client.Id, context) ?? new IndexedClient(0, context))
                            .SyncFrom(client);
                    }
                }

                return status;
            },
            false,
            false);

            return status;
        }

        /// <summary>
        /// Loads the officer item's children and sets the English label of the children with system
        /// ids 2000, 2003 and 2001 to president, chief officer and vice-president, in that order. A
        /// missing child is skipped, and the first failed save stops the rest.
        /// </summary>
        private Status FixEnglishVersions(ClassificationItem officer)
        {
            var status = Status.Success;
            var officerItems = officer.Children.CastTo<ClassificationItemCollection>();
            officerItems.Load();

            var president = officerItems.FirstOrDefault(x => x.SystemId == 2000);
            if (president != null)
                status = DoFixEnglishVersions(president, "president");

            if (status != Status.Success)
                return status;

            var chiefOfficer = officerItems.FirstOrDefault(x => x.SystemId == 2003);
            if (chiefOfficer != null)
                status = DoFixEnglishVersions(chiefOfficer, "chief officer");

            if (status != Status.Success)
                return status;

            var vicePresident = officerItems.FirstOrDefault(x => x.SystemId == 2001);
            if (vicePresident != null)
                status = DoFixEnglishVersions(vicePresident, "vice-president");

            return status;
        }

        /// <summary>
        /// Writes the English value into the item and saves it right away, returning the save
        /// status.
        /// </summary>
        private Status DoFixEnglishVersions(ClassificationItem president, string englishText)
        {
            president.Value[ClassificationStandardNames.En] = englishText;
            return president.Save();
        }

        /// <summary>
        /// Public and static, it creates treasurer, secretary-treasurer and other, with system ids
        /// 2004, 2005 and 2007, under the officer item in that item's context and definition. A
        /// null item from the creator, called with false as its final argument, is skipped without
        /// error. The first failed save is returned.
        /// </summary>
        public static Status AddNewOfficerTitles(ClassificationItem officer)
        {
            var itemsToCreate = new List<ClassificationItemCreatorHelper>() {
                new ClassificationItemCreatorHelper(null, "trésorier", "treasurer", 2004, null, officer.Id),
                new ClassificationItemCreatorHelper(null, "secrétaire-trésorier", "secretary-treasurer", 2005, null, officer.Id),
                new ClassificationItemCreatorHelper(null, "autre", "other", 2007, null, officer.Id),
            };            

            foreach (var helper in itemsToCreate)
            {
                var item = Data_JEContentieux_Schema_1_0.CreateClassificationItem(helper, officer.Context, null, officer.Definition, false);
                if (item != null)
                {
                    var status = item.Save();
                    if (status != Status.Success)
                        return status;
                }
            }

            return Status.Success;
        }

        /// <summary>
        /// The logger is created on the first read of Log and reused afterwards. This migration
        /// uses it only for error messages.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_36");
                }
                return m_logger;
            }
        }
    }
}

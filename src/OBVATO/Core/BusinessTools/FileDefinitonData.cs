using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// The content of a file definition (FileDefinition.Content, as JSON): the sections of a
    /// published file (minute book, briefcase) as classification items in their order (Rank), and
    /// the document classification whose items may be added to the system sections.
    /// </summary>
    public class FileDefinitonData
    {
        public FileDefinitonData()
        {
            ClassificationItemLinks = new List<ItemLink>();
        }

        /// <summary>
        /// The document (JaltetroDoc) classification definition chosen for the file; 0 for none.
        /// </summary>
        public int SelectedClassificationDefId { get; set; }

        public List<ItemLink> ClassificationItemLinks { get; set; }

        /// <summary>
        /// One section of the file: a classification item and its place.
        /// </summary>
        public class ItemLink
        {
            public int ClassificationItemId { get; set; }

            public int Rank { get; set; }
        }

        /// <summary>
        /// The minute book ordering used when no minute book definition is stored: every
        /// selectable minute book section, in the order of their ids, ranked from 1.
        /// </summary>
        public static FileDefinitonData GetDefaultMinuteBookOrderingData(Context context)
        {
            var data = new FileDefinitonData();
            ClassificationDef sections = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MinuteBookSection);
            if (sections == null)
                return data;

            int rank = 1;
            foreach (ClassificationItem item in sections.Items.GetRecursiveList().Where(x => x.IsSelectable).OrderBy(x => x.Id))
            {
                data.ClassificationItemLinks.Add(new ItemLink { ClassificationItemId = item.Id, Rank = rank++ });
            }
            return data;
        }

        /// <summary>
        /// The briefcase ordering used when no briefcase definition is stored: the first document
        /// (JaltetroDoc) classification, with every selectable item of it as a section, in the order
        /// of their ids, ranked from 1; no section when there is no document classification.
        /// </summary>
        public static FileDefinitonData GetDefaultBriefCaseOrderingData(Context context)
        {
            var data = new FileDefinitonData();
            ClassificationDef documentClassification = BTClassification.GetClassificationDef(context, new System.Type[] { typeof(JaltetroDoc) }).OrderBy(x => x.Id).FirstOrDefault();
            if (documentClassification == null)
                return data;

            data.SelectedClassificationDefId = documentClassification.Id;
            int rank = 1;
            foreach (ClassificationItem item in documentClassification.Items.GetRecursiveList().Where(x => x.IsSelectable).OrderBy(x => x.Id))
            {
                data.ClassificationItemLinks.Add(new ItemLink { ClassificationItemId = item.Id, Rank = rank++ });
            }
            return data;
        }
    }
}

using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using System.Linq;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// The parts of a chain or group, in their order: a part added is a content of the given type
    /// chosen in the picker, put at the end.
    /// </summary>
    public class JDocContentPartsCollectionModel : JCBusinessObjectCollectionView<ContentParts>
    {
        private readonly int m_ParentId;
        private readonly ContentType m_PartType;

        public JDocContentPartsCollectionModel(string title, ContentPartsCollection parts, int parentId, ContentType partType)
            : base(parts, false, parts.Context)
        {
            m_ParentId = parentId;
            m_PartType = partType;
            Title = title;
            ModelUniqueTag = "JDocContentParts";
            ColumnDefinitions.Add(new JCTextColumnDefinition("Nom", "ContentRef.Name") { IsReadOnly = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition("Description", "ContentRef.Description") { IsReadOnly = true });
        }

        /// <summary>
        /// The content is chosen among those of the part type; null (nothing added) when the picker
        /// is cancelled.
        /// </summary>
        protected override object CreateNewItem(object parameter)
        {
            ContentBase content = JDocHelper.GetDocTemplate(Context, new[] { m_PartType });
            if (content == null)
                return null;

            int position = Collection.OfType<ContentParts>().Select(x => x.Position + 1).DefaultIfEmpty(0).Max();
            return new ContentParts(Context) { ParentId = m_ParentId, ContentRef = content, Position = position };
        }
    }
}

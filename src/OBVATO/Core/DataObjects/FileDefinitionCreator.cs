using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FileDefinitionCreator : Singleton<FileDefinitionCreator>, IBusinessObjectCreator<FileDefinition>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public FileDefinition Create(int id, Context context)
        {
            FileDefinition item = new FileDefinition(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public FileDefinition Create(JCAttributeCollection attributes, Context context)
        {
            return new FileDefinition(attributes, context);
        }
    }
}

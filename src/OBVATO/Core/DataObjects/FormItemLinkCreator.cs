using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormItemLinkCreator : Singleton<FormItemLinkCreator>, IBusinessObjectCreator<FormItemLink>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public FormItemLink Create(int id, Context context)
        {
            FormItemLink item = new FormItemLink(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public FormItemLink Create(JCAttributeCollection attributes, Context context)
        {
            return new FormItemLink(attributes, context);
        }
    }
}

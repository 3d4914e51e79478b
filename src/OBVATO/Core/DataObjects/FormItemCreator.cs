using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormItemCreator : Singleton<FormItemCreator>, IBusinessObjectCreator<FormItem>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public FormItem Create(int id, Context context)
        {
            FormItem item = new FormItem(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public FormItem Create(JCAttributeCollection attributes, Context context)
        {
            return new FormItem(attributes, context);
        }
    }
}

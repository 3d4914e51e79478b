using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormCreator : Singleton<FormCreator>, IBusinessObjectCreator<Form>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Form Create(int id, Context context)
        {
            Form item = new Form(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Form Create(JCAttributeCollection attributes, Context context)
        {
            return new Form(attributes, context);
        }
    }
}

using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormGroupCreator : Singleton<FormGroupCreator>, IBusinessObjectCreator<FormGroup>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public FormGroup Create(int id, Context context)
        {
            FormGroup item = new FormGroup(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public FormGroup Create(JCAttributeCollection attributes, Context context)
        {
            return new FormGroup(attributes, context);
        }
    }
}

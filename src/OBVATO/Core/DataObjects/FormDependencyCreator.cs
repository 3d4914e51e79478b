using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormDependencyCreator : Singleton<FormDependencyCreator>, IBusinessObjectCreator<FormDependency>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public FormDependency Create(int id, Context context)
        {
            FormDependency item = new FormDependency(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public FormDependency Create(JCAttributeCollection attributes, Context context)
        {
            return new FormDependency(attributes, context);
        }
    }
}

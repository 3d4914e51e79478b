using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class LegalFormCreator : Singleton<LegalFormCreator>, IBusinessObjectCreator<LegalForm>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public LegalForm Create(int id, Context context)
        {
            LegalForm item = new LegalForm(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public LegalForm Create(JCAttributeCollection attributes, Context context)
        {
            return new LegalForm(attributes, context);
        }
    }
}

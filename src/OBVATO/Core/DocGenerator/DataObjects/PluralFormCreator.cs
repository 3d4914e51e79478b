using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    public class PluralFormCreator : Singleton<PluralFormCreator>, IBusinessObjectCreator<PluralForm>
    {
        /// <summary>
        /// The plural form read by id (a new one for id 0); null when it cannot be read.
        /// </summary>
        public PluralForm Create(int id, Context context)
        {
            PluralForm item = new PluralForm(id, context);
            return id == 0 || item.Load() == Status.Success ? item : null;
        }

        public PluralForm Create(JCAttributeCollection attributes, Context context)
        {
            return new PluralForm(attributes, context);
        }
    }
}

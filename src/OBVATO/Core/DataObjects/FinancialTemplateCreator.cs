using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FinancialTemplateCreator : Singleton<FinancialTemplateCreator>, IBusinessObjectCreator<FinancialTemplate>
    {
        /// <summary>
        /// The financial template read by id; null when it cannot be read.
        /// </summary>
        public FinancialTemplate Create(int id, Context context)
        {
            FinancialTemplate item = new FinancialTemplate(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public FinancialTemplate Create(JCAttributeCollection attributes, Context context)
        {
            return new FinancialTemplate(attributes, context);
        }
    }
}

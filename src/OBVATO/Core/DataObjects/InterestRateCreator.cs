using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class InterestRateCreator : Singleton<InterestRateCreator>, IBusinessObjectCreator<InterestRate>
    {
        /// <summary>
        /// The interest rate read by id; null when it cannot be read.
        /// </summary>
        public InterestRate Create(int id, Context context)
        {
            InterestRate item = new InterestRate(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public InterestRate Create(JCAttributeCollection attributes, Context context)
        {
            return new InterestRate(attributes, context);
        }
    }
}

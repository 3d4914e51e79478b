/*
 * Gives number expression rules to generic callers, either read from storage by id or built from
 * attributes already at hand.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class NumberExpressionCreator : Singleton<NumberExpressionCreator>, IBusinessObjectCreator<NumberExpression>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public NumberExpression Create(int id, Context context)
        {
            NumberExpression item = new NumberExpression(id, context);
            // Any load status other than Success yields null, so callers must check for null.
            return item.Load() == Status.Success ? item : null;
        }

        public NumberExpression Create(JCAttributeCollection attributes, Context context)
        {
            return new NumberExpression(attributes, context);
        }
    }
}

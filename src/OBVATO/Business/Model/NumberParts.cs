using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The number that the number expression of a new matter gives it: the number shown before the
    /// matter is saved (the next sequence value is only peeked), and, when the expression has
    /// editable parts (a versioned expression keeps them between brackets), those parts, which the
    /// user fills in.
    /// </summary>
    public class NumberParts
    {
        private readonly NumberExpression m_Expression;
        private readonly string m_PeekedNumber;

        public NumberParts(NumberExpression expression, string clientNumber)
        {
            m_Expression = expression;
            ClientNumber = clientNumber;
            m_PeekedNumber = expression.PeekNextNumber(clientNumber);
            if (expression.Version != null)
            {
                NumberExpressionPart = new ObservableItemCollection<NumberExpressionPart>(expression.GetNumberExpressionParts(m_PeekedNumber).ToList());
            }
        }

        /// <summary>
        /// The client (or supplier) number the number was made with.
        /// </summary>
        public string ClientNumber { get; private set; }

        /// <summary>
        /// The parts of the number, editable or fixed; null when the expression has none.
        /// </summary>
        public ObservableItemCollection<NumberExpressionPart> NumberExpressionPart { get; private set; }

        /// <summary>
        /// The number as it will be if nobody takes the next value first, without brackets.
        /// </summary>
        public string FormattedPeekedNumber
        {
            get { return m_Expression.RemoveBrackets(m_PeekedNumber); }
        }

        /// <summary>
        /// The number made of the parts (the peeked number when there are none).
        /// </summary>
        public string Number
        {
            get
            {
                if (NumberExpressionPart == null)
                    return FormattedPeekedNumber;
                return string.Join(string.Empty, NumberExpressionPart.Select(x => x.Part));
            }
        }

        /// <summary>
        /// Whether an editable part is still empty.
        /// </summary>
        public bool HasEmptyEditablePart
        {
            get { return NumberExpressionPart != null && NumberExpressionPart.Any(x => x.IsEditable && string.IsNullOrEmpty(x.Part)); }
        }

        /// <summary>
        /// Applies what the user typed in the editable parts to the parts of another number of the
        /// same expression (the number really given at the save), in the same order, and gives the
        /// number with its brackets (the matter's number expression) and without them.
        /// </summary>
        public string ApplyEditableParts(string nextNumber, out string numberExpression)
        {
            var parts = m_Expression.GetNumberExpressionParts(nextNumber).ToList();
            if (NumberExpressionPart != null)
            {
                var typed = NumberExpressionPart.Where(x => x.IsEditable).Select(x => x.Part).ToList();
                int index = 0;
                foreach (NumberExpressionPart part in parts.Where(x => x.IsEditable))
                {
                    if (index < typed.Count)
                        part.Part = typed[index];
                    index++;
                }
            }
            numberExpression = BTMatter.GetMatterNumberExpression(parts);
            return string.Join(string.Empty, parts.Select(x => x.Part));
        }
    }
}

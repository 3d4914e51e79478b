/*
 * Picks the answer model class that matches the item type of a form item link, passing the link
 * and its context to the constructor, and uses the generic submit-answer model for any type not
 * listed.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model.Helper
{
    public static class FormHelper
    {
        public static SubmitAnswerCollectionItemModel ConvertToAnswer(FormItemLink link)
        {
            // A missing link or a link without a form item gives null instead of an answer model.
            if (link == null || link.FormItem == null) return null;
            SubmitAnswerCollectionItemModel answer = null;
            switch (link.FormItem.ItemType)
            {
                case FormItemTypes.BOOLEAN:
                    answer = new BooleanFormAnswerCollectionItemModel(link, link.Context);
                    break;

                // All three date variants share one answer model.
                case FormItemTypes.DATE:
                case FormItemTypes.DATE_CURRENT_DATE:
                case FormItemTypes.DATE_RANGE:
                    answer = new DateFormAnswerCollectionItemModel(link, link.Context);
                    break;

                case FormItemTypes.DECIMAL:
                    answer = new DecimalFormAnswerCollectionItemModel(link, link.Context);
                    break;

                case FormItemTypes.INTEGER:
                    answer = new IntegerFormAnswerCollectionItemModel(link, link.Context);
                    break;


                default:
                    answer = answer = new SubmitAnswerCollectionItemModel(link, link.Context);
                    break;
            }

            return answer;
        }
    }
}

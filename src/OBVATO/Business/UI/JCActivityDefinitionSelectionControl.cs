/*
 * Lets the user pick an activity definition by turning typed search text into an id through a
 * lookup for a similar activity code in the current context.
 */
using OBVATO.Core.DataObjects; 
using OBVATO.Core.DataSource.QueryGeneration; 
using OBVATO.Core.UI.EditViewModel; 
using OBVATO.Core.UI; 

namespace OBVATO.Business.UI
{
    public class JCActivityDefinitionSelectionControl : JCBusinessObjectSelectionControl
    { 
        public JCActivityDefinitionSelectionControl() : base()
        { }
         

        protected override bool GetBusinessObjectId(string searchTxt, out int id, bool returnSingleResult)
        {
            // A null result means no match. The flag is passed through unchanged.
            ActivityDefinition lBusinessObject = EventHelper.LookForSimilarActivityCode(Context, searchTxt, returnSingleResult);
            if (lBusinessObject != null)
            {
                id = lBusinessObject.Id;
                return true;
            }
            else
            {
                // An out parameter must be set on every path. Callers should rely on the false
                // return, not on this 0.
                id = 0;
                return false;
            }
        }
    }
}

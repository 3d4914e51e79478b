/*
 * Builds a grouped initial return from a data extract lookup. It checks the result, loads the data
 * extract and its corporate book matter, and wraps both the returned data and a version converted
 * from the matter's actor in JCESCInitialReturnModel instances. The group is built around the
 * actor-derived model, and the returned data is attached afterwards as ServiceInitialReturnModel.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.RENBEDOR;
using OBVATO.RENBEDOR.BusinessTool;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class JCESCInitialReturnHelper
    {
        /// <summary>
        /// Returns null when the lookup failed, the data is not a JCESCInitialReturn, or the data
        /// extract or its matter cannot be loaded.
        /// </summary>
        public static JCESCInitialReturnGroup GetGroupedInitialReturn (JCESCDataExtractResult result, int DataExtractId, OBVATO.RENBEDOR.RENBEDOR RENBEDORClient, OBVATO.Core.DataObjects.Context context)
        {
            if (result != null && !result.HasError)
            {
                if (result.Data != null && result.Data is JCESCInitialReturn)
                {
                    JCESCInitialReturn data = result.Data;

                    // The extract is loaded by DataExtractId rather than from the result, so the
                    // caller must pass the id that belongs to this result.
                    DataExtractData dataExtract = Singleton<ThirdPartyDataCreator>.Instance.Create(DataExtractId, context) as DataExtractData;                                      

                    if (dataExtract == null) return null;

                    CorporateBookMatter matter = Singleton<MatterCreator>.Instance.Create(dataExtract.MatterId, context) as CorporateBookMatter;

                    if (matter == null) return null;

                    MoralActor actor = matter.ForActor;

                    JCESCInitialReturnModel initialReturn = new JCESCInitialReturnModel(data, context);

                    // The matter's actor is first converted to a notice of change, so both models
                    // are built the same way.
                    JCESCInitialReturnModel initialReturnFromNOC = new JCESCInitialReturnModel(BTInitialReturn.ConvertActorToNoticeOfChange(actor, context), context);                    
                    
                    JCESCInitialReturnGroup InitialReturnGroup = new JCESCInitialReturnGroup(initialReturnFromNOC, matter.Id, context);

                    // The returned data is not passed to the constructor and is only set here.
                    InitialReturnGroup.ServiceInitialReturnModel = initialReturn;

                    return InitialReturnGroup;                    
                }
            }

            return null;
        }
    }
}

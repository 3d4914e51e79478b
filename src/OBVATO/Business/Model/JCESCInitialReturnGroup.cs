/*
 * Pairs an actor's initial-return model with a matter id and a context, and can hold a second
 * model for service. It exposes the corporation statuses the actor model offers, or an empty list
 * when there is no actor model. It submits a model's data for the stored matter through the
 * supplied client and the stored context.
 */
using OBVATO.RENBEDOR;
using OBVATO.RENBEDOR.BusinessTool;
using System.Collections.Generic;

namespace OBVATO.Business.Model
{
    public class JCESCInitialReturnGroup
    {
        JCESCInitialReturnModel m_ActorInitialReturnModel;
        JCESCInitialReturnModel m_ServiceInitialReturnModel;

        int m_MatterId;
        OBVATO.Core.DataObjects.Context m_Context;
        /// <summary>
        /// The service model stays null until a caller sets it through its property.
        /// </summary>
        public JCESCInitialReturnGroup(JCESCInitialReturnModel ActorIRModel, int MatterId, OBVATO.Core.DataObjects.Context context)
        {
            m_ActorInitialReturnModel = ActorIRModel;
            m_Context = context;
            m_MatterId = MatterId;
        }

        public JCESCInitialReturnModel ActorInitialReturnModel
        {
            get
            {
                return m_ActorInitialReturnModel;
            }
        }
        public JCESCInitialReturnModel ServiceInitialReturnModel
        {
            get
            {
                return m_ServiceInitialReturnModel;
            }
            set
            {
                if (m_ServiceInitialReturnModel != value)
                {
                    m_ServiceInitialReturnModel = value;
                }
            }
        }
        public IEnumerable<JCESCIRCorporationStatus> CorpoStatusAvailable
        {
            get
            {
                // An empty list rather than null lets callers enumerate without a check; Data and
                // CorporationName are not checked.
                if (ActorInitialReturnModel != null)
                    return ActorInitialReturnModel.Data.CorporationName.CorporationStatusAvailable;
                else
                    return new List<JCESCIRCorporationStatus>();
            }
        }

        public int MatterId
        {
            get
            {
                return m_MatterId;
            }
        }

        public JCESCResult SendInitialReturnNOC(RENBEDOR.RENBEDOR RENBEDORClient, JCESCInitialReturnModel ActorInitialReturn = null)
        {
            // With no argument, the constructor's actor model is sent, so it must then be
            // non-null.
            if (ActorInitialReturn == null)
                ActorInitialReturn = ActorInitialReturnModel;
            return BTInitialReturn.SubmitInitialReturn(ActorInitialReturn.Data, m_MatterId, RENBEDORClient, m_Context);
        }
    }
}

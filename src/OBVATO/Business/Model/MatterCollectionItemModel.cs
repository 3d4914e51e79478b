/*
 * Wraps one Matter as a row of a matter list, exposing its number, court number, description and
 * client with access checks applied. HasAccess is decided once in the constructor through
 * PermissionManager when a Context is supplied, and it is true otherwise. Without access, the
 * description, court number and client read as empty and ClientId reads as 0, while Number is
 * shown regardless. Client values and the inner MatterModel are computed on first use and cached
 * until DetachData clears them.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class MatterCollectionItemModel : BusinessObjectModel
    {
        private Matter m_Matter;
        private MatterModel m_MatterModel;
        private string m_Client;
        private int? m_ClientId;

        public MatterCollectionItemModel(Matter matter, Context context = null) : base(matter)
        {
            // With no context, access defaults to true and no permission lookup is made.
            HasAccess = context != null ? PermissionManager.Instance.HasAccessMatter((matter).Id, null, context) : true;
        }

        #region Metadata

        public string Number
        {
            get
            {
                return Matter.Number;
            }
        }
        public string MatterCourtNumber
        {
            get
            {
                if (MatterModel.ContainCourtNumber() && HasAccess)
                {
                    return MatterModel.GetCourtNumber();
                }
                return string.Empty;
            }
        }

        public string Description
        {
            get
            {
                return HasAccess ? Matter.Description : string.Empty;
            }
        }

        public int ClientId
        {
            get
            {
                // The nullable field marks a value that has not been computed yet, so a result of
                // 0 (no access or no client found) is cached as well and not looked up again.
                if (!m_ClientId.HasValue)
                {
                    if (!HasAccess)
                        m_ClientId = 0;
                    else
                    {
                        var client = BTIntervenor.GetClient(Matter);
                        m_ClientId = client?.ActorId ?? 0;
                    }
                }
                return m_ClientId.Value;
            }
        }

        public string Client
        {
            get
            {
                // Null means not computed; an empty string is a cached result, so a matter without
                // a client is looked up only once.
                if (m_Client == null)
                {
                    if (!HasAccess)
                        m_Client = "";
                    else
                    {
                        var client = BTIntervenor.GetClient(Matter);
                        if (client != null)
                            m_Client = client.Actor.DisplayName;
                        else
                            m_Client = "";
                    }
                }
                return m_Client;
            }
        }

        /// <summary>
        /// Setting this after ClientId or Client has been read does not change their cached values
        /// until DetachData clears them.
        /// </summary>
        public bool HasAccess { get; set; }

        #endregion
        internal Matter Matter
        {
            get
            {
                if (m_Matter == null)
                {
                    m_Matter = Data as Matter;
                }
                return m_Matter;
            }
        }

        /// <summary>
        /// Built once from the current data and cleared on detach, so it follows the attached
        /// matter.
        /// </summary>
        internal MatterModel MatterModel
        {
            get
            {
                if (m_MatterModel == null)
                {
                    m_MatterModel = new MatterModel(Data as OBVATO.Core.DataObjects.Matter);
                }
                return m_MatterModel;
            }
        }

        #region OverridedMethods

        protected override void AttachData()
        {
            base.AttachData();

            // A null name is passed instead of one notification for each property.
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();

            // Cached values are cleared here, so they are recomputed after a reattach.
            m_Matter = null;
            m_MatterModel = null;
            m_ClientId = null;
            this.m_Client = null;
        } 

        #endregion
    }
}

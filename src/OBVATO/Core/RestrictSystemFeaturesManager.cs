/*
 * Reads and edits the restricted feature ids of one IRestrictedSystemFeatureObject, kept on the
 * object as its RestrictFeatureSystemIds array. Each method copies that array into a new list,
 * checks or changes the list, and writes a new array back, storing null instead of an empty array.
 * A null wrapped object makes the query return false and the changes do nothing.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core
{
    public class RestrictSystemFeaturesManager
    {
        public static int MatterIntervenor = 1;
        public static int MatterReferencePerson = 2;
        public static int MatterLedger = 3;
        public static int MatterInvoicedActivities = 4;
        public static int MatterChat = 5;
        public static int MatterDocuments = 6;

        private IRestrictedSystemFeatureObject m_Object = null;

        public RestrictSystemFeaturesManager(IRestrictedSystemFeatureObject obj)
        {
            m_Object = obj;
        }

        public static  RestrictSystemFeaturesManager GetByObjectClassId(int objectId, int objectClassId, Context context, out BusinessObject businessObject)
        {
            // The business object is returned through the out parameter even when it does not
            // support restrictions and the method returns null.
            businessObject = BTClassId.GetBusinessObject(objectClassId, objectId, context);
            if (businessObject != null && businessObject is IRestrictedSystemFeatureObject)
            {
                return new RestrictSystemFeaturesManager(businessObject as IRestrictedSystemFeatureObject);
            }

            return null;
        }

        public bool SystemFeatureIsRestricted(int funcSysId)
        {
            if (m_Object != null)
            {
                if (GetRestrictedFeatureSystemIds().Contains(funcSysId))
                {
                    return true;
                }
            }

            return false;
        }

        public void RemoveRestrictedSystemFeature(int funcSysId)
        {
            if (m_Object != null)
            {
                var featureSystemIds = GetRestrictedFeatureSystemIds();

                if (!featureSystemIds.Contains(funcSysId))
                {
                    return;
                }
                featureSystemIds.Remove(funcSysId);
                // Removing the last id stores null rather than an empty array.
                if (featureSystemIds.Count == 0)
                {
                    m_Object.RestrictFeatureSystemIds = null;
                    return;
                }
                m_Object.RestrictFeatureSystemIds = featureSystemIds.ToArray();
            }
        }


        public void AddRestrictedSystemFeature(int funcSysId)
        {
            if (m_Object != null)
            {
                var featureSystemIds = GetRestrictedFeatureSystemIds();

                // Duplicates are ignored, so each id appears at most once through this method.
                if (featureSystemIds.Any(x => x == funcSysId))
                {
                    return;
                }
               featureSystemIds.Add(funcSysId);
               m_Object.RestrictFeatureSystemIds = featureSystemIds.ToArray();
            }
        }


        private List<int> GetRestrictedFeatureSystemIds()
        {
            if (m_Object == null || m_Object.RestrictFeatureSystemIds == null)
            {
                return new List<int>();
            }
            return m_Object.RestrictFeatureSystemIds.ToList();
        }
    }
}

using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Office.Addin
{
    /// <summary>
    /// Lists product instances whose last version is at least 9.0, and tracks the current one and
    /// the ribbon.
    /// </summary>
    public class AddinInformations
    {
        public AddinInformations()
        {
            
            OBVATO.Core.DocGenerator.BusinessTools.BTDocGenerator.InitializeAssembly();


            List<string> allinstances = OBVATO.Utilities.Helpers.FenmeRoRegistry.GetInstances(null);
            m_instances = new List<string>();
            System.Version minVersion = new System.Version(9, 0, 0, 0);
            foreach (var instancename in allinstances)
            {
                var version = OBVATO.Utilities.Helpers.FenmeRoRegistry.GetLastVersion(instancename, Singleton<OBVATO.Utilities.Helpers.ProductID>.Instance.RegistryKey());
                // Instances with no version found are left out.
                if ( version != null && version >= minVersion )
                {
                    m_instances.Add(instancename);
                }

            }
            // The first qualifying instance becomes current; with none, CurrentInstance stays
            // null.
            if (m_instances != null && m_instances.Count > 0)
            {
                this.CurrentInstance = m_instances[0];
            }
        }

        public List<string> Instances
        {
            get
            {
                return m_instances;
            }
        }
        public string CurrentInstance { get; set; }
        public Ribbon AddinRibbon { get; set; }   

        private List<string> m_instances;
    }
}

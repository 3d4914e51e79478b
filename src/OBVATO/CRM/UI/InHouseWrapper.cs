/*
 * Loads an optional companion assembly from the folder of the executing assembly and, when it is
 * present, adds menu items built from its types to collections supplied by the caller.
 * InitInHouseModule must run first, because it sets the shared static m_InHouseAssembly, and both
 * Init*Model methods do nothing while that field is null. Each menu type is created by its full
 * name through reflection, with the caller's values as constructor arguments. Only results that
 * implement IJCExecutableItem are added to the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.IO;
using OBVATO.Core.UI;
using OBVATO.Core.Blueprint;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Licensing;
using OBVATO.Utilities;
using OBVATO.Core.UI.MotionDevice;

namespace OBVATO.CRM.UI
{
    public static class InHouseWrapper
    {
        /// <summary>
        /// Shared state for the whole class: null means the assembly was missing, failed to load,
        /// or was rejected by GetInHouseModule.
        /// </summary>
        public static Assembly m_InHouseAssembly = null;

        public static void InitInHouseModule(LicensingModule LicModule)
        {
            try
            {
                // The assembly is looked for only beside the running assembly, so a copy anywhere
                // else is never loaded.
                String asmPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                var asm = Path.Combine(asmPath, "OBVATO.InHouse.dll");
                if (File.Exists(asm))
                {
                    m_InHouseAssembly = Assembly.LoadFrom(asm);
                    if (m_InHouseAssembly != null)
                    {
                        var type = m_InHouseAssembly.GetType("OBVATO.InHouse.InHouseModule");                      
                        var context = Singleton<Contexts>.Instance.CurrentContext;
                        // If the type or the method is missing, this line throws, and the catch
                        // below turns that into an unloaded module.
                        var ret = type.GetMethod("GetInHouseModule").Invoke(null, new object[] { context });
                        // A null result from GetInHouseModule discards the loaded assembly, so
                        // neither menu method adds anything.
                        if (ret == null)                       
                            m_InHouseAssembly = null;                        
                    }
                }
            }
            catch (System.Exception)
            {
                // Any failure while loading, finding the type or running GetInHouseModule leaves
                // the field null instead of reaching the caller.
                m_InHouseAssembly = null;
            }
        }


        public static void InitMatterModel(ObservableCollection<IJCExecutableItem> items, int matterId, Context context, ContainerModel container)
        {
            if (m_InHouseAssembly != null)
            {
                // Both menu types get the same argument array, so each needs a constructor that
                // takes a matter id, a Context and a ContainerModel in that order. Errors are not
                // caught here, unlike in InitInHouseModule.
                var parameters = new object[] { matterId, context, container };
                var obj = m_InHouseAssembly.CreateInstance("OBVATO.InHouse.UI.JCSupportMatterMenuModel", false, BindingFlags.CreateInstance, null, parameters, null, null);
                if (obj != null)
                {
                    if (obj is IJCExecutableItem)
                        items.Add(obj as IJCExecutableItem);                    
                }

                obj = m_InHouseAssembly.CreateInstance("OBVATO.InHouse.UI.JCJE10SupportMenuModel", false, BindingFlags.CreateInstance, null, parameters, null, null);
                if (obj != null)
                {
                    if (obj is IJCExecutableItem) items.Add(obj as IJCExecutableItem);                   
                }
            }
        }

        public static void InitAdminMenuModel(ObservableCollection<IJCExecutableItem> items, Context context, JCContainerManager containerManager)
        {
            if (m_InHouseAssembly != null)
            {
                var parameters = new object[] { context, containerManager };
                // Every candidate is gathered first, null results included, and the loop at the
                // end filters them in one place.
                var objects = new List<object>();

                objects.Add(m_InHouseAssembly.CreateInstance("OBVATO.InHouse.UI.JCServiceAdminMenuModel", false, BindingFlags.CreateInstance, null, parameters, null, null));
                objects.Add(m_InHouseAssembly.CreateInstance("OBVATO.InHouse.UI.JCDocTemplateMenuModel", false, BindingFlags.CreateInstance, null, parameters, null, null));
                objects.Add(m_InHouseAssembly.CreateInstance("OBVATO.InHouse.UI.JCActivitiesTemplateMenuModel", false, BindingFlags.CreateInstance, null, parameters, null, null));
                objects.Add(m_InHouseAssembly.CreateInstance("OBVATO.InHouse.UI.JCReportTemplateMenuModel", false, BindingFlags.CreateInstance, null, parameters, null, null));
                objects.Add(m_InHouseAssembly.CreateInstance("OBVATO.InHouse.UI.JCClientReportMenuModel", false, BindingFlags.CreateInstance, null, parameters, null, null));
                // The web tools update menu is created only when PermissionManager grants access
                // for these arguments; otherwise it never enters the list.
                if (Singleton<PermissionManager>.Instance.HasAccess(-199, 1, context))
                {
                  objects.Add(m_InHouseAssembly.CreateInstance("OBVATO.InHouse.UI.JCWebToolsUpdateMenuModel", false, BindingFlags.CreateInstance, null, parameters, null, null));              
                }

                // Items are added in creation order, the five fixed menus first and then the
                // optional update menu, and any null or non-IJCExecutableItem result is skipped.
                foreach(var obj in objects){
                    if (obj != null)
                    {
                        if (obj is IJCExecutableItem)
                            items.Add(obj as IJCExecutableItem);                        
                    }

                }
            }
        }


    }
}

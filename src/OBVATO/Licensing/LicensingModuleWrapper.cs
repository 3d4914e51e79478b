/*
 * Gives native callers access to a LicensingModule through cdecl exports. Each export is keyed by
 * a string, self, that ModuleWrapperHelper resolves to a module. CreateModule is the factory the
 * IJEModuleWrapperExporter contract uses to build those modules. The exports follow one pattern:
 * resolve the module, keep a default result when it isn't a LicensingModule, run the call inside
 * the module's method-logger scope, and log any exception to the module's logger. The arguments
 * and result then go to this class's logger. A failure therefore reaches the caller as false, 0 or
 * an empty string rather than as an exception.
 */
using System;
using System.Runtime.InteropServices;
using OBVATO.Core.DataObjects;
using OBVATO.Core.IxdeVex;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Utilities.Logging;

namespace OBVATO.Licensing
{
    internal class LicensingModuleWrapper : IJEModuleWrapperExporter
    {
        /// <summary>
        /// Passes every argument unchanged to the LicensingModule constructor.
        /// </summary>
        public Module CreateModule(string currentUser, string currentDatabase, string configurationFile, string configurationKey, IntPtr parentHandle)
        {
            return new LicensingModule(currentUser, currentDatabase, configurationFile, configurationKey, parentHandle);
        }

        [ExportDll("IsValid", CallingConvention = CallingConvention.Cdecl)]
        public static bool IsValid([MarshalAs(UnmanagedType.LPStr)]string self, [MarshalAs(UnmanagedType.LPStr)]string option)
        {
            bool result = false;
            // The as-cast yields null both for an unknown id and for a module of another type, and
            // both cases end in false.
            var module = ModuleWrapperHelper.GetModule(self) as LicensingModule;
            if (module != null)
            {
                using (module.Log.CreateMethodLogger("Dll.IsValid"))
                {
                    try
                    {
                        result = module.IsRegistered(option);
                    }
                    catch (Exception exception)
                    {
                        module.Log.Exception(exception);
                    }
                }
            }
            // Uses the class logger rather than module.Log, because the module may be null here.
            Log.Info("IsValid({0}, {1}) => {2}", self, option, result);
            return result;
        }

        [ExportDll("HasRegistered", CallingConvention = CallingConvention.Cdecl)]
        public static bool HasRegistered([MarshalAs(UnmanagedType.LPStr)]string self, [MarshalAs(UnmanagedType.LPStr)]string option)
        {
            bool result = false;
            var module = ModuleWrapperHelper.GetModule(self) as LicensingModule;
            if (module != null)
            {
                using (module.Log.CreateMethodLogger("Dll.HasRegistered"))
                {
                    try
                    {
                        // Same shape as IsValid, but asks the module's HasRegistered for the
                        // option.
                        result = module.HasRegistered(option);
                    }
                    catch (Exception exception)
                    {
                        module.Log.Exception(exception);
                    }
                }
            }
            Log.Info("HasRegistered({0}, {1}) => {2}", self, option, result);
            return result;
        }


        [ExportDll("GetExpiration", CallingConvention = CallingConvention.Cdecl)]
        public static string GetExpiration([MarshalAs(UnmanagedType.LPStr)]string self, [MarshalAs(UnmanagedType.LPStr)]string option)
        {
            string result = "";
            var module = ModuleWrapperHelper.GetModule(self) as LicensingModule;
            if (module != null)
            {
                using (module.Log.CreateMethodLogger("Dll.GetExpiration"))
                {
                    try
                    {
                        // A null expiration leaves the result as an empty string.
                        DateTime? date = module.GetCodeExpiration(option);
                        if ( date != null )
                        {
                            // Produces a zero-padded year-month-day string. The hyphens are
                            // quoted, so they stay literal instead of being replaced by the
                            // culture's date separator.
                            result = date.Value.ToString ( "yyyy'-'MM'-'dd" );
                        }
                    }
                    catch (Exception exception)
                    {
                        module.Log.Exception(exception);
                    }
                }
            }

            Log.Info("GetExpiration({0}, {1}) => {2}", self, option, result);
            return result;
        }

        [ExportDll("GetValidCount", CallingConvention = CallingConvention.Cdecl)]
        public static int GetValidCount([MarshalAs(UnmanagedType.LPStr)]string self)
        {
            int result = 0;
            var module = ModuleWrapperHelper.GetModule(self) as LicensingModule;
            if (module != null)
            {
                using (module.Log.CreateMethodLogger("Dll.GetValidCount"))
                {
                    try
                    {
                        // Asks the module for its licensed-user count with the fixed argument
                        // "USER".
                        result = module.GetLicensedUsers("USER");
                    }
                    catch (Exception exception)
                    {
                        module.Log.Exception(exception);
                    }
                }
            }
            Log.Info("GetValidCount({0}) => {1}", self, result);
            return result;
        }

        [ExportDll("ForceServerRefresh", CallingConvention = CallingConvention.Cdecl)]
        public static bool ForceServerRefresh([MarshalAs(UnmanagedType.LPStr)]string self)
        {
            bool result = false;
            var module = ModuleWrapperHelper.GetModule(self) as LicensingModule;
            if (module != null)
            {
                using (module.Log.CreateMethodLogger("Dll.ForceServerRefresh"))
                {
                    try
                    {
                        // The returned value reflects only the refresh itself. On success, the
                        // confirmation box appears only if ShowLicensingWarnings returns true. On
                        // failure, an error box is shown instead.
                        result = module.ForceRefreshFromServer();
                        if (result)
                        {
                            if (UI.LicensingUIHelper.ShowLicensingWarnings(module))
                            {
                                JCMsgBox.ShowInfo(LicensingStrings.Txt_CSVerifiySucces);
                            }
                        }
                        else
                        {
                            JCMsgBox.ShowError(LicensingStrings.Txt_CSVerifyFail);
                        }
                    }
                    catch (Exception exception)
                    {
                        module.Log.Exception(exception);
                    }
                }
            }

            Log.Info("ForceServerRefresh({0}) => {1}", self, result);
            return result;
        }

        [ExportDll("DisplayStatus", CallingConvention = CallingConvention.Cdecl)]
        public static void DisplayStatus([MarshalAs(UnmanagedType.LPStr)]string self)
        {
            // Logged before the lookup, so the call is recorded even when no module is found.
            Log.Info("DisplayStatus({0})", self);
            var module = ModuleWrapperHelper.GetModule(self) as LicensingModule;
            if (module != null)
            {
                using (module.Log.CreateMethodLogger("Dll.DisplayStatus"))
                {
                    try
                    {
                        UI.LicensingUIHelper.ShowLicensingWarnings(module);
                    }
                    catch (Exception exception)
                    {
                        module.Log.Exception(exception);
                    }
                }
            }
        }

        [ExportDll("GetUpdateUrl", CallingConvention = CallingConvention.Cdecl)]
        public static void GetUpdateUrl([MarshalAs(UnmanagedType.LPStr)]string self)
        {
            string result = "";
            var module = ModuleWrapperHelper.GetModule(self) as LicensingModule;
            if (module != null)
            {
                using (module.Log.CreateMethodLogger("Dll.DisplayStatus"))
                {
                    try
                    {
                        // Requests the update URL for the fixed argument "JUEV". The URL is
                        // written to the class log entry below.
                        result = module.GetUpdateUrl ( "JUEV");
                    }
                    catch (Exception exception)
                    {
                        module.Log.Exception(exception);
                    }
                }
            }
            Log.Info("GetUpdateUrl({0}) => {1}", self, result);
        }


        private static OBVATO.Utilities.Logging.Logger m_logger;
        /// <summary>
        /// Created on first access under a fixed name and reused afterwards.
        /// </summary>
        private static OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Licensing.LicensingModuleWrapper");
                return m_logger;
            }
        }
    }
}

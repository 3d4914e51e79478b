namespace OBVATO.Core.ThirdParty.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ThirdPartyStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ThirdPartyStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Core.ThirdParty.Resources.ThirdPartyStrings", typeof(ThirdPartyStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflict import.
        /// </summary>
        public static string ConflictImportRequestType {
            get {
                return ResourceManager.GetString("ConflictImportRequestType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enterprise search.
        /// </summary>
        public static string CorpoRequestEntrepriseSearch {
            get {
                return ResourceManager.GetString("CorpoRequestEntrepriseSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incorporation.
        /// </summary>
        public static string CorpoRequestIncorporation {
            get {
                return ResourceManager.GetString("CorpoRequestIncorporation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name search.
        /// </summary>
        public static string CorpoRequestNameSearch {
            get {
                return ResourceManager.GetString("CorpoRequestNameSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Permanent deletion of matters.
        /// </summary>
        public static string HardDeleteMatterRequestType {
            get {
                return ResourceManager.GetString("HardDeleteMatterRequestType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invoice drafts.
        /// </summary>
        public static string InvoiceDraftRequestType {
            get {
                return ResourceManager.GetString("InvoiceDraftRequestType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Juriedi.
        /// </summary>
        public static string JurieditRequestType {
            get {
                return ResourceManager.GetString("JurieditRequestType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete.
        /// </summary>
        public static string RENBEDORRequestOrderComplete {
            get {
                return ResourceManager.GetString("RENBEDORRequestOrderComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deleted.
        /// </summary>
        public static string RENBEDORRequestOrderDeleted {
            get {
                return ResourceManager.GetString("RENBEDORRequestOrderDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed.
        /// </summary>
        public static string RENBEDORRequestOrderFailed {
            get {
                return ResourceManager.GetString("RENBEDORRequestOrderFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invoiced.
        /// </summary>
        public static string RENBEDORRequestOrderInvoiced {
            get {
                return ResourceManager.GetString("RENBEDORRequestOrderInvoiced", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Results to choose.
        /// </summary>
        public static string RENBEDORRequestOrderListResults {
            get {
                return ResourceManager.GetString("RENBEDORRequestOrderListResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Requested.
        /// </summary>
        public static string RENBEDORRequestOrderRequested {
            get {
                return ResourceManager.GetString("RENBEDORRequestOrderRequested", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Declined.
        /// </summary>
        public static string RequestOrderDeclined {
            get {
                return ResourceManager.GetString("RequestOrderDeclined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draft.
        /// </summary>
        public static string RequestOrderDraft {
            get {
                return ResourceManager.GetString("RequestOrderDraft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Archived draft.
        /// </summary>
        public static string RequestOrderDraftArchived {
            get {
                return ResourceManager.GetString("RequestOrderDraftArchived", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expired.
        /// </summary>
        public static string RequestOrderExpired {
            get {
                return ResourceManager.GetString("RequestOrderExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to In progress.
        /// </summary>
        public static string RequestOrderInProgress {
            get {
                return ResourceManager.GetString("RequestOrderInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inactive.
        /// </summary>
        public static string RequestOrderInactive {
            get {
                return ResourceManager.GetString("RequestOrderInactive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ready.
        /// </summary>
        public static string RequestOrderReady {
            get {
                return ResourceManager.GetString("RequestOrderReady", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete search.
        /// </summary>
        public static string SYRANORCompleteSearch {
            get {
                return ResourceManager.GetString("SYRANORCompleteSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete search with NUANS report.
        /// </summary>
        public static string SYRANORCompleteSearchNUANS {
            get {
                return ResourceManager.GetString("SYRANORCompleteSearchNUANS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete search with NUANS report, priority.
        /// </summary>
        public static string SYRANORCompleteSearchNUANSPriority {
            get {
                return ResourceManager.GetString("SYRANORCompleteSearchNUANSPriority", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete search, priority.
        /// </summary>
        public static string SYRANORCompleteSearchPriority {
            get {
                return ResourceManager.GetString("SYRANORCompleteSearchPriority", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete search and reservation.
        /// </summary>
        public static string SYRANORCompleteSearchReservation {
            get {
                return ResourceManager.GetString("SYRANORCompleteSearchReservation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Simple search.
        /// </summary>
        public static string SYRANORSimpleSearch {
            get {
                return ResourceManager.GetString("SYRANORSimpleSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Simple search with NUANS report.
        /// </summary>
        public static string SYRANORSimpleSearchNUANS {
            get {
                return ResourceManager.GetString("SYRANORSimpleSearchNUANS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Simple search with NUANS report, priority.
        /// </summary>
        public static string SYRANORSimpleSearchNUANSPriority {
            get {
                return ResourceManager.GetString("SYRANORSimpleSearchNUANSPriority", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Simple search, priority.
        /// </summary>
        public static string SYRANORSimpleSearchPriority {
            get {
                return ResourceManager.GetString("SYRANORSimpleSearchPriority", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Simple search and reservation.
        /// </summary>
        public static string SYRANORSimpleSearchReservation {
            get {
                return ResourceManager.GetString("SYRANORSimpleSearchReservation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Simple search and reservation, priority.
        /// </summary>
        public static string SYRANORSimpleSearchReservationPriority {
            get {
                return ResourceManager.GetString("SYRANORSimpleSearchReservationPriority", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All jurisdictions.
        /// </summary>
        public static string TxtAllJuridiction {
            get {
                return ResourceManager.GetString("TxtAllJuridiction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Federal.
        /// </summary>
        public static string TxtFederal {
            get {
                return ResourceManager.GetString("TxtFederal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Order date.
        /// </summary>
        public static string TxtOrderDate {
            get {
                return ResourceManager.GetString("TxtOrderDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string TxtOrderStatus {
            get {
                return ResourceManager.GetString("TxtOrderStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type of request.
        /// </summary>
        public static string TxtOrderType {
            get {
                return ResourceManager.GetString("TxtOrderType", resourceCulture);
            }
        }
    }
}

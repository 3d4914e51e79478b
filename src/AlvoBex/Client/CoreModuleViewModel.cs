/*
 * Flags for managing clients and suppliers, nested in CurrentUserInfoViewModel.
 */
namespace AlvoBex.Client
{
    public class CoreModuleViewModel
    {
        public bool ManageClients { get; set; }

        public bool ManageSuppliers { get; set; }
    }
}

/*
 * Two flags, CanActivateTemplate and IsEditingLibrary, which ContentBaseViewModel also carries.
 */
namespace AlvoBex.Client
{
    public class ValriRioConfigViewModel
    {
        public bool CanActivateTemplate { get; set; }

        public bool IsEditingLibrary { get; set; }
    }
}

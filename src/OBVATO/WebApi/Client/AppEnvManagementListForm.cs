/*
 * A ListForm that adds an InfraKey while keeping paging and filters.
 */
namespace OBVATO.WebApi.Client
{
    public class AppEnvManagementListForm : ListForm
    {
        public string InfraKey { get; set; }
    }
}

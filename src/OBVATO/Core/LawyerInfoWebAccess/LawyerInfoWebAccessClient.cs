/*
 * Calls the lawyer search operations of ILawyerInfoWebAccess over WCF, with the binding and
 * endpoint address given by the caller. Each method forwards its arguments unchanged to
 * ClientBase's Channel and returns the service's LawyerList, or a task for it in the Async forms.
 * Nothing is checked or altered here, so nulls such as an unset maxCount or section reach the
 * service as sent.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace OBVATO.Core.LawyerInfoWebAccess
{
    /// <summary>
    /// Client of the lawyer information service (ILawyerInfoWebAccess) at the given address.
    /// </summary>
    public class LawyerInfoWebAccessClient : ClientBase<ILawyerInfoWebAccess>, ILawyerInfoWebAccess
    {
        /// <summary>
        /// ClientBase opens the channel on first use, and the caller owns the client and must close
        /// or abort it when done.
        /// </summary>
        public LawyerInfoWebAccessClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public LawyerList GetLawyers(string applicationID, string searchString, int? maxCount, bool supportAllGenders)
        {
            return Channel.GetLawyers(applicationID, searchString, maxCount, supportAllGenders);
        }

        /// <summary>
        /// The task is not awaited here, so the caller awaits it and sees any fault the call
        /// raises.
        /// </summary>
        public Task<LawyerList> GetLawyersAsync(string applicationID, string searchString, int? maxCount, bool supportAllGenders)
        {
            return Channel.GetLawyersAsync(applicationID, searchString, maxCount, supportAllGenders);
        }

        public LawyerList GetLawyersByName(string applicationID, string firstName, int? section, int? maxCount, bool supportAllGenders)
        {
            return Channel.GetLawyersByName(applicationID, firstName, section, maxCount, supportAllGenders);
        }

        public Task<LawyerList> GetLawyersByNameAsync(string applicationID, string firstName, int? section, int? maxCount, bool supportAllGenders)
        {
            return Channel.GetLawyersByNameAsync(applicationID, firstName, section, maxCount, supportAllGenders);
        }

        public LawyerList GetLawyersByEmail(string applicationID, string email, int? maxCount, bool supportAllGenders)
        {
            return Channel.GetLawyersByEmail(applicationID, email, maxCount, supportAllGenders);
        }

        public Task<LawyerList> GetLawyersByEmailAsync(string applicationID, string email, int? maxCount, bool supportAllGenders)
        {
            return Channel.GetLawyersByEmailAsync(applicationID, email, maxCount, supportAllGenders);
        }

        public LawyerList GetLawyersByID(string applicationID, int id, int? maxCount, bool supportAllGenders)
        {
            return Channel.GetLawyersByID(applicationID, id, maxCount, supportAllGenders);
        }

        public Task<LawyerList> GetLawyersByIDAsync(string applicationID, int id, int? maxCount, bool supportAllGenders)
        {
            return Channel.GetLawyersByIDAsync(applicationID, id, maxCount, supportAllGenders);
        }

        /// <summary>
        /// Unlike the other searches, this one takes no maxCount.
        /// </summary>
        public LawyerList GetLawyersBySequencialID(string applicationID, int id, bool supportAllGenders)
        {
            return Channel.GetLawyersBySequencialID(applicationID, id, supportAllGenders);
        }

        public Task<LawyerList> GetLawyersBySequencialIDAsync(string applicationID, int id, bool supportAllGenders)
        {
            return Channel.GetLawyersBySequencialIDAsync(applicationID, id, supportAllGenders);
        }
    }
}

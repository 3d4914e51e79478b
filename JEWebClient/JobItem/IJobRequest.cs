/*
 * WCF contract letting another process hand this one a job parameter.
 */
using System.ServiceModel;

namespace JEWebClient.JobItem
{
    [ServiceContract]
    public interface IJobRequest
    {
        [OperationContract]
        void ExecuteRequest(string param);
    }
}

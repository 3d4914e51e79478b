using OBVATO.Utilities.Logging;
using System;
using System.ServiceModel;

namespace JEWebClient.JobItem
{
    /// <summary>
    /// Classe d'envoi/réception de requêtes entre plusieurs instance de l'applicattion JEWebClient
    /// Permet d'échanger entre un processus maitre running et des processus esclave
    /// </summary>
    internal class JobRequest : IJobRequest
    {
        /// <summary>
        /// Processeur des réception de requête
        /// </summary>
        static public JobProcessor Processor { get; set; }

        /// <summary>
        /// Exécution d"une requête reçu d'un processus esclave
        /// </summary>
        /// <param name="param">Paramètre d'appel</param>
        public void ExecuteRequest(string param)
        {
            // A bad job file or a Processor that is not yet set is dropped silently, so the
            // sending instance gets no error back.
            try
            {
                Processor.AddJob(new ValriRioJob(param));
            }
            catch
            {

            }
          
        }
    }

    /// <summary>
    /// Service Pipe de gestion des requête entre  plusieurs  instances de JEWebClient
    /// </summary>
    public class JobRequestPipe
    {
        #region Membres

        /// <summary>
        /// Host du service WCF Pipe
        /// </summary>
        private ServiceHost Host { get; set; }

        /// <summary>
        /// Logger sécurisé
        /// </summary>
       private Logger Log
        {
            get
            {
                if(m_logger == null)
                    m_logger = Logger.GetLogger("JobRequestPipe");
                return m_logger;
            }
        }

        /// <summary>
        /// Logger sécurisé
        /// </summary>
        private Logger m_logger;  

        #endregion
        /// <summary>
        /// Création d'un  service Pipe 
        /// </summary>
        /// <returns></returns>
        public bool OpenServer()
        {
            // Only one instance can own this pipe address. AddressAlreadyInUseException returns
            // false, which tells this copy to act as the sender.
            var host = new ServiceHost(typeof(JobRequest), GetBaseUri());

            try
            {
                host.AddServiceEndpoint(typeof(IJobRequest), new NetNamedPipeBinding(), @"Task");
                host.Closing += host_Closing;
                host.Opening += host_Opening;
                host.Open();
                
            }
            catch (AddressAlreadyInUseException)
            {
                return false;
            }
            catch(Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
                return false;
            }

            return true;
        }

        private void host_Opening(object sender, EventArgs e)
        {
            Log.Info("Server is listening...");
        }

        private void host_Closing(object sender, EventArgs e)
        {
            Log.Info("Server stopped listening...");
        }

        /// <summary>
        /// Envoie d'une requête  vers l'instance seveur de JEWebClient
        /// </summary>
        /// <param name="param">Paramètre d'exécution du service JEWebClient</param>
        public void SendRequest(string param)
        {
            try
            {
                // The address must match the server's base URI plus the "Task" endpoint name. The
                // channel is never closed here, and any failure is only logged.
                var pipeFactory = new ChannelFactory<IJobRequest>(
                    new NetNamedPipeBinding(),
                    new EndpointAddress(GetBaseUri().ToString() + @"/Task"));

                // Create a proxy with given client endpoint configuration
                var pipeProxy = pipeFactory.CreateChannel();

                // Call the WCF service
                pipeProxy.ExecuteRequest(param);
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
            }
        }

        /// <summary>
        /// Chemin d'accès aux Service JEWebCLient via le canal Pipe
        /// </summary>
        /// <returns></returns>
        private Uri GetBaseUri()
        {
            return new Uri($"net.pipe://localhost/JE/JEWebClientWorker");
        }
    }
}

/*
 * Client proxy for the remote transfer service. Each operation comes in a blocking form and a
 * Task-returning form, and both pass their arguments unchanged to the WCF channel that ClientBase
 * manages and return the service's reply. The class holds no fields of its own. Any state that
 * spans calls therefore lives in the channel or the service and is not checked here: the context
 * set by ConnectContext, or an upload begun with UploadStart, fed by UploadData and closed by
 * UploadTerminate.
 */
namespace OBVATO.Jaltetro.Common.JaltetroTransfertService
{
    /// <summary>
    /// Makes the debugger step over these one-line forwards rather than into them.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class JaltetroTransfertServiceClient : System.ServiceModel.ClientBase<JaltetroTransfertService>, JaltetroTransfertService
    {

        /// <summary>
        /// Uses the endpoint configured for the JaltetroTransfertService contract in the
        /// application configuration; ClientBase throws if no such endpoint, or more than one, is
        /// found.
        /// </summary>
        public JaltetroTransfertServiceClient()
        {
        }

        /// <summary>
        /// Selects the endpoint element with this name from configuration.
        /// </summary>
        public JaltetroTransfertServiceClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        /// <summary>
        /// Takes the named endpoint from configuration but replaces its address with the given URI
        /// string.
        /// </summary>
        public JaltetroTransfertServiceClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public JaltetroTransfertServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Builds the client entirely from code, without reading endpoint configuration.
        /// </summary>
        public JaltetroTransfertServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public void ConnectContext(string config, string db)
        {
            base.Channel.ConnectContext(config, db);
        }

        public System.Threading.Tasks.Task ConnectContextAsync(string config, string db)
        {
            return base.Channel.ConnectContextAsync(config, db);
        }

        public string UploadStart(long Size, string FileName)
        {
            return base.Channel.UploadStart(Size, FileName);
        }

        public System.Threading.Tasks.Task<string> UploadStartAsync(long Size, string FileName)
        {
            return base.Channel.UploadStartAsync(Size, FileName);
        }

        /// <summary>
        /// Sends one block of bytes; there is no file or offset argument, so where the block goes
        /// depends on an earlier UploadStart on the same channel.
        /// </summary>
        public void UploadData(byte[] Data)
        {
            base.Channel.UploadData(Data);
        }

        public System.Threading.Tasks.Task UploadDataAsync(byte[] Data)
        {
            return base.Channel.UploadDataAsync(Data);
        }

        /// <summary>
        /// The caller supplies the CRC value, and the service's bool comes back unchanged.
        /// </summary>
        public bool UploadTerminate(uint CRC)
        {
            return base.Channel.UploadTerminate(CRC);
        }

        public System.Threading.Tasks.Task<bool> UploadTerminateAsync(uint CRC)
        {
            return base.Channel.UploadTerminateAsync(CRC);
        }

        public long DownloadStart(string FileName)
        {
            return base.Channel.DownloadStart(FileName);
        }

        public System.Threading.Tasks.Task<long> DownloadStartAsync(string FileName)
        {
            return base.Channel.DownloadStartAsync(FileName);
        }

        /// <summary>
        /// Takes no arguments, so which file is read depends on an earlier DownloadStart on the
        /// same channel.
        /// </summary>
        public byte[] DownloadData()
        {
            return base.Channel.DownloadData();
        }

        public System.Threading.Tasks.Task<byte[]> DownloadDataAsync()
        {
            return base.Channel.DownloadDataAsync();
        }

        public bool DownloadTerminate(uint CRC)
        {
            return base.Channel.DownloadTerminate(CRC);
        }

        public System.Threading.Tasks.Task<bool> DownloadTerminateAsync(uint CRC)
        {
            return base.Channel.DownloadTerminateAsync(CRC);
        }

        public bool DeleteRemoteFile(string FileName)
        {
            return base.Channel.DeleteRemoteFile(FileName);
        }

        public System.Threading.Tasks.Task<bool> DeleteRemoteFileAsync(string FileName)
        {
            return base.Channel.DeleteRemoteFileAsync(FileName);
        }

        /// <summary>
        /// Arguments are source first, then destination; the service's string is returned
        /// unchanged.
        /// </summary>
        public string MoveRemoteFile(string SrcFileName, string DestFileName)
        {
            return base.Channel.MoveRemoteFile(SrcFileName, DestFileName);
        }

        public System.Threading.Tasks.Task<string> MoveRemoteFileAsync(string SrcFileName, string DestFileName)
        {
            return base.Channel.MoveRemoteFileAsync(SrcFileName, DestFileName);
        }
    }
}

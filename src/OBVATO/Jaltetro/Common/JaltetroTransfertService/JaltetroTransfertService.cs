namespace OBVATO.Jaltetro.Common.JaltetroTransfertService
{
    /// <summary>
    /// A WS client interface.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://namespace.docvault.example/JaltetroTransfertService/1/0", ConfigurationName = "JaltetroTransfertService.JaltetroTransfertService", SessionMode = System.ServiceModel.SessionMode.Required)]
    public interface JaltetroTransfertService
    {
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/ConnectContext", ReplyAction= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/ConnectContextResponse")]
        void ConnectContext(string config, string db);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/ConnectContext", ReplyAction= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/ConnectContextResponse")]
        System.Threading.Tasks.Task ConnectContextAsync(string config, string db);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/UploadStart", ReplyAction= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/UploadStartResponse")]
        string UploadStart(long Size, string FileName);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/UploadStart", ReplyAction= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/UploadStartResponse")]
        System.Threading.Tasks.Task<string> UploadStartAsync(long Size, string FileName);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/UploadData", ReplyAction= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/UploadDataResponse")]
        void UploadData(byte[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/UploadData", ReplyAction= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/UploadDataResponse")]
        System.Threading.Tasks.Task UploadDataAsync(byte[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/UploadTerminate", ReplyAction="http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/UploadTermina" +
            "teResponse")]
        bool UploadTerminate(uint CRC);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/UploadTerminate", ReplyAction="http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/UploadTermina" +
            "teResponse")]
        System.Threading.Tasks.Task<bool> UploadTerminateAsync(uint CRC);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DownloadStart", ReplyAction= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DownloadStartResponse")]
        long DownloadStart(string FileName);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DownloadStart", ReplyAction= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DownloadStartResponse")]
        System.Threading.Tasks.Task<long> DownloadStartAsync(string FileName);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DownloadData", ReplyAction= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DownloadDataResponse")]
        byte[] DownloadData();
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DownloadData", ReplyAction= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DownloadDataResponse")]
        System.Threading.Tasks.Task<byte[]> DownloadDataAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DownloadTerminate", ReplyAction= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DownloadTerminateResponse")]
        bool DownloadTerminate(uint CRC);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DownloadTerminate", ReplyAction= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DownloadTerminateResponse")]
        System.Threading.Tasks.Task<bool> DownloadTerminateAsync(uint CRC);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DeleteRemoteFile", ReplyAction="http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DeleteRemoteF" +
            "ileResponse")]
        bool DeleteRemoteFile(string FileName);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DeleteRemoteFile", ReplyAction="http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/DeleteRemoteF" +
            "ileResponse")]
        System.Threading.Tasks.Task<bool> DeleteRemoteFileAsync(string FileName);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/MoveRemoteFile", ReplyAction="http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/MoveRemoteFi" +
            "leResponse")]
        string MoveRemoteFile(string SrcFileName, string DestFileName);
        
        [System.ServiceModel.OperationContractAttribute(Action= "http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/MoveRemoteFile", ReplyAction="http://namespace.docvault.example/JaltetroTransfertService/1/0/JaltetroTransfertService/MoveRemoteFi" +
            "leResponse")]
        System.Threading.Tasks.Task<string> MoveRemoteFileAsync(string SrcFileName, string DestFileName);
    }
}

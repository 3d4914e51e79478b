using OBVATO.FileSharing.WebEntity;

namespace OBVATO.FileSharing.Client.WebFileSharing
{
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://namespace.fenmero.ca/FileSharing/", ConfigurationName="WebFileSharing.IFileSharing")]
    public interface IFileSharing
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/InitSession", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/InitSessionResponse")]
        string InitSession(SessionInfo info);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/InitSession", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/InitSessionResponse")]
        System.Threading.Tasks.Task<string> InitSessionAsync(SessionInfo info);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/TerminatesSession", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/TerminatesSessionResponse")]
        void TerminatesSession(string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/TerminatesSession", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/TerminatesSessionResponse")]
        System.Threading.Tasks.Task TerminatesSessionAsync(string sessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/GetLoginId", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/GetLoginIdResponse")]
        string GetLoginId(string sessionKey, string email);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/GetLoginId", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/GetLoginIdResponse")]
        System.Threading.Tasks.Task<string> GetLoginIdAsync(string sessionKey, string email);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/CheckLoginId", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/CheckLoginIdResponse")]
        bool CheckLoginId(string sessionKey, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/CheckLoginId", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/CheckLoginIdResponse")]
        System.Threading.Tasks.Task<bool> CheckLoginIdAsync(string sessionKey, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/CreateLogin", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/CreateLoginResponse")]
        string CreateLogin(string sessionKey, string email, OBVATO.DataContracts.DCJCDataContainer dcActor, int actorId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/CreateLogin", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/CreateLoginResponse")]
        System.Threading.Tasks.Task<string> CreateLoginAsync(string sessionKey, string email, OBVATO.DataContracts.DCJCDataContainer dcActor, int actorId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/CheckActorId", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/CheckActorIdResponse")]
        bool CheckActorId(string sessionKey, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/CheckActorId", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/CheckActorIdResponse")]
        System.Threading.Tasks.Task<bool> CheckActorIdAsync(string sessionKey, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/CreateActor", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/CreateActorResponse")]
        string CreateActor(string sessionKey, OBVATO.DataContracts.DCJCDataContainer dcActor, int actorId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/CreateActor", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/CreateActorResponse")]
        System.Threading.Tasks.Task<string> CreateActorAsync(string sessionKey, OBVATO.DataContracts.DCJCDataContainer dcActor, int actorId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/CheckMatterId", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/CheckMatterIdResponse")]
        bool CheckMatterId(string sessionKey, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/CheckMatterId", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/CheckMatterIdResponse")]
        System.Threading.Tasks.Task<bool> CheckMatterIdAsync(string sessionKey, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/CreateMatter", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/CreateMatterResponse")]
        string CreateMatter(string sessionKey, OBVATO.DataContracts.DCJCDataContainer dcMatter, int matterId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/CreateMatter", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/CreateMatterResponse")]
        System.Threading.Tasks.Task<string> CreateMatterAsync(string sessionKey, OBVATO.DataContracts.DCJCDataContainer dcMatter, int matterId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/UploadStart", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/UploadStartResponse")]
        string UploadStart(string sessionKey, UploadedFileInfo info);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/UploadStart", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/UploadStartResponse")]
        System.Threading.Tasks.Task<string> UploadStartAsync(string sessionKey, UploadedFileInfo info);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/UploadTerminate", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/UploadTerminateResponse")]
        string UploadTerminate(string sessionKey, uint CRC);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/UploadTerminate", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/UploadTerminateResponse")]
        System.Threading.Tasks.Task<string> UploadTerminateAsync(string sessionKey, uint CRC);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/ModifyAllowedUsers", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/ModifyAllowedUsersResponse")]
        bool ModifyAllowedUsers(string sessionKey, string boKey, string fileKey, string[] allowedUsers);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/ModifyAllowedUsers", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/ModifyAllowedUsersResponse")]
        System.Threading.Tasks.Task<bool> ModifyAllowedUsersAsync(string sessionKey, string boKey, string fileKey, string[] allowedUsers);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/ModifyAllowedUsersWithExclusion", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/ModifyAllowedUsersWithExclusionResponse")]
        bool ModifyAllowedUsersWithExclusion(string sessionKey, string boKey, string fileKey, string[] allowedUsers, string[] excludedFromNotify);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/ModifyAllowedUsersWithExclusion", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/ModifyAllowedUsersWithExclusionResponse")]
        System.Threading.Tasks.Task<bool> ModifyAllowedUsersWithExclusionAsync(string sessionKey, string boKey, string fileKey, string[] allowedUsers, string[] excludedFromNotify);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/DeleteRemoteFile", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/DeleteRemoteFileResponse")]
        bool DeleteRemoteFile(string sessionKey, string boKey, string fileKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/DeleteRemoteFile", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/DeleteRemoteFileResponse")]
        System.Threading.Tasks.Task<bool> DeleteRemoteFileAsync(string sessionKey, string boKey, string fileKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/GetEntityStatistics", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/GetEntityStatisticsResponse")]
        EntityStatistics GetEntityStatistics(string EntityKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/GetEntityStatistics", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/GetEntityStatisticsResponse")]
        System.Threading.Tasks.Task<EntityStatistics> GetEntityStatisticsAsync(string EntityKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/GetEntitiesStatistics", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/GetEntitiesStatisticsResponse")]
        EntityStatistics[] GetEntitiesStatistics();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.fenmero.ca/FileSharing/IFileSharing/GetEntitiesStatistics", ReplyAction="http://namespace.fenmero.ca/FileSharing/IFileSharing/GetEntitiesStatisticsResponse")]
        System.Threading.Tasks.Task<EntityStatistics[]> GetEntitiesStatisticsAsync();
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class FileSharingClient : System.ServiceModel.ClientBase<IFileSharing>, IFileSharing
    {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FileSharingClient"/> class.
        /// </summary>
        public FileSharingClient()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FileSharingClient"/> class.
        /// </summary>
        /// <param name="endpointConfigurationName">Name of the endpoint configuration.</param>
        public FileSharingClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FileSharingClient"/> class.
        /// </summary>
        /// <param name="endpointConfigurationName">Name of the endpoint configuration.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public FileSharingClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FileSharingClient"/> class.
        /// </summary>
        /// <param name="endpointConfigurationName">Name of the endpoint configuration.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public FileSharingClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FileSharingClient"/> class.
        /// </summary>
        /// <param name="binding">The binding.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public FileSharingClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public string InitSession(SessionInfo info)
        {
            return base.Channel.InitSession(info);
        }
        
        public System.Threading.Tasks.Task<string> InitSessionAsync(SessionInfo info)
        {
            return base.Channel.InitSessionAsync(info);
        }
        
        public void TerminatesSession(string sessionKey)
        {
            base.Channel.TerminatesSession(sessionKey);
        }
        
        public System.Threading.Tasks.Task TerminatesSessionAsync(string sessionKey)
        {
            return base.Channel.TerminatesSessionAsync(sessionKey);
        }
        
        public string GetLoginId(string sessionKey, string email)
        {
            return base.Channel.GetLoginId(sessionKey, email);
        }
        
        public System.Threading.Tasks.Task<string> GetLoginIdAsync(string sessionKey, string email)
        {
            return base.Channel.GetLoginIdAsync(sessionKey, email);
        }
        
        public bool CheckLoginId(string sessionKey, string id)
        {
            return base.Channel.CheckLoginId(sessionKey, id);
        }
        
        public System.Threading.Tasks.Task<bool> CheckLoginIdAsync(string sessionKey, string id)
        {
            return base.Channel.CheckLoginIdAsync(sessionKey, id);
        }
        
        public string CreateLogin(string sessionKey, string email, OBVATO.DataContracts.DCJCDataContainer dcActor, int actorId)
        {
            return base.Channel.CreateLogin(sessionKey, email, dcActor, actorId);
        }
        
        public System.Threading.Tasks.Task<string> CreateLoginAsync(string sessionKey, string email, OBVATO.DataContracts.DCJCDataContainer dcActor, int actorId)
        {
            return base.Channel.CreateLoginAsync(sessionKey, email, dcActor, actorId);
        }
        
        public bool CheckActorId(string sessionKey, string id)
        {
            return base.Channel.CheckActorId(sessionKey, id);
        }
        
        public System.Threading.Tasks.Task<bool> CheckActorIdAsync(string sessionKey, string id)
        {
            return base.Channel.CheckActorIdAsync(sessionKey, id);
        }
        
        public string CreateActor(string sessionKey, OBVATO.DataContracts.DCJCDataContainer dcActor, int actorId)
        {
            return base.Channel.CreateActor(sessionKey, dcActor, actorId);
        }
        
        public System.Threading.Tasks.Task<string> CreateActorAsync(string sessionKey, OBVATO.DataContracts.DCJCDataContainer dcActor, int actorId)
        {
            return base.Channel.CreateActorAsync(sessionKey, dcActor, actorId);
        }
        
        public bool CheckMatterId(string sessionKey, string id)
        {
            return base.Channel.CheckMatterId(sessionKey, id);
        }
        
        public System.Threading.Tasks.Task<bool> CheckMatterIdAsync(string sessionKey, string id)
        {
            return base.Channel.CheckMatterIdAsync(sessionKey, id);
        }
        
        public string CreateMatter(string sessionKey, OBVATO.DataContracts.DCJCDataContainer dcMatter, int matterId)
        {
            return base.Channel.CreateMatter(sessionKey, dcMatter, matterId);
        }
        
        public System.Threading.Tasks.Task<string> CreateMatterAsync(string sessionKey, OBVATO.DataContracts.DCJCDataContainer dcMatter, int matterId)
        {
            return base.Channel.CreateMatterAsync(sessionKey, dcMatter, matterId);
        }
        
        public string UploadStart(string sessionKey, UploadedFileInfo info)
        {
            return base.Channel.UploadStart(sessionKey, info);
        }
        
        public System.Threading.Tasks.Task<string> UploadStartAsync(string sessionKey, UploadedFileInfo info)
        {
            return base.Channel.UploadStartAsync(sessionKey, info);
        }
        
        public string UploadTerminate(string sessionKey, uint CRC)
        {
            return base.Channel.UploadTerminate(sessionKey, CRC);
        }
        
        public System.Threading.Tasks.Task<string> UploadTerminateAsync(string sessionKey, uint CRC)
        {
            return base.Channel.UploadTerminateAsync(sessionKey, CRC);
        }
        
        public bool ModifyAllowedUsers(string sessionKey, string boKey, string fileKey, string[] allowedUsers)
        {
            return base.Channel.ModifyAllowedUsers(sessionKey, boKey, fileKey, allowedUsers);
        }
        
        public System.Threading.Tasks.Task<bool> ModifyAllowedUsersAsync(string sessionKey, string boKey, string fileKey, string[] allowedUsers)
        {
            return base.Channel.ModifyAllowedUsersAsync(sessionKey, boKey, fileKey, allowedUsers);
        }
        
        public bool ModifyAllowedUsersWithExclusion(string sessionKey, string boKey, string fileKey, string[] allowedUsers, string[] excludedFromNotify)
        {
            return base.Channel.ModifyAllowedUsersWithExclusion(sessionKey, boKey, fileKey, allowedUsers, excludedFromNotify);
        }
        
        public System.Threading.Tasks.Task<bool> ModifyAllowedUsersWithExclusionAsync(string sessionKey, string boKey, string fileKey, string[] allowedUsers, string[] excludedFromNotify)
        {
            return base.Channel.ModifyAllowedUsersWithExclusionAsync(sessionKey, boKey, fileKey, allowedUsers, excludedFromNotify);
        }
        
        public bool DeleteRemoteFile(string sessionKey, string boKey, string fileKey)
        {
            return base.Channel.DeleteRemoteFile(sessionKey, boKey, fileKey);
        }
        
        public System.Threading.Tasks.Task<bool> DeleteRemoteFileAsync(string sessionKey, string boKey, string fileKey)
        {
            return base.Channel.DeleteRemoteFileAsync(sessionKey, boKey, fileKey);
        }
        
        public EntityStatistics GetEntityStatistics(string EntityKey)
        {
            return base.Channel.GetEntityStatistics(EntityKey);
        }
        
        public System.Threading.Tasks.Task<EntityStatistics> GetEntityStatisticsAsync(string EntityKey)
        {
            return base.Channel.GetEntityStatisticsAsync(EntityKey);
        }
        
        public EntityStatistics[] GetEntitiesStatistics()
        {
            return base.Channel.GetEntitiesStatistics();
        }
        
        public System.Threading.Tasks.Task<EntityStatistics[]> GetEntitiesStatisticsAsync()
        {
            return base.Channel.GetEntitiesStatisticsAsync();
        }
    }
}

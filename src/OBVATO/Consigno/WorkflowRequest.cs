/*
 * Request and response shapes for the Consigno workflow API, serialized and read by Newtonsoft
 * through ConsignoAPI. WorkflowRequest is posted to create a workflow, WorkflowResponse wraps the
 * Workflow returned by both create and get, and Login is the authentication body. Most properties
 * are lowercase, so their names match the JSON keys without attributes. Parameters, Acls and
 * Declinereason have no members, so any content under those keys is dropped when read.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Consigno
{
    public class WorkflowRequest
    {
        public string name { get; set; }
        public DateTime expiresOn { get; set; }
        public int pdfaPolicy { get; set; }
        public IEnumerable<DocumentRequest> documents { get; set; }
        public int status { get; set; }
        public IEnumerable<Action> actions { get; set; }
        public object[] webhooks { get; set; }
        /// <summary>
        /// The internal setter lets only this assembly assign tags, yet the value is still
        /// serialized when set.
        /// </summary>
        public string[] tags { get; internal set; }
    }

 

    public class DocumentRequest
    {
        public string name { get; set; }
        public string data { get; set; }
        public string documentLabel { get; set; }
    }

    /// <summary>
    /// msg holds the server's message text; ConsignoAPI logs it when a workflow creation is
    /// rejected.
    /// </summary>
    public class WorkflowResponse
    {
        public string msg { get; set; }
        public Parameters parameters { get; set; }
        public Workflow response { get; set; }
    }

    public class Parameters
    {
    }

    public class Workflow
    {
        public string id { get; set; }
        public int version { get; set; }
        /// <summary>
        /// A missing key leaves these non-nullable dates at default(DateTime); unlike
        /// Action.statusDate, they cannot hold null.
        /// </summary>
        public DateTime createdOn { get; set; }
        public string createdBy { get; set; }
        public DateTime modifiedOn { get; set; }
        public string modifiedBy { get; set; }
        public string createdInVersion { get; set; }
        public int status { get; set; }
        public DateTime statusDate { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public Document[] documents { get; set; }
        public int totalActions { get; set; }
        public int remainingActions { get; set; }
        public string assignTo { get; set; }
        public DateTime expiresOn { get; set; }
        public bool reminderBeforeExpirationSent { get; set; }
        public Acls acls { get; set; }
        public bool duplicateWebhooks { get; set; }
        public bool workflowOwnerEmailsEnabled { get; set; }
        public bool parallelActions { get; set; }
        public string editUrl { get; set; }
        public bool sequentialDocuments { get; set; }
        public Action[] actions { get; set; }
        public string ownerLastName { get; set; }
        public string ownerEmail { get; set; }
        public string organizationId { get; set; }
        public string identificationText { get; set; }
        public bool initialOwnerSignaturePoke { get; set; }
        /// <summary>
        /// Both casings exist as separate properties. Newtonsoft matches a key to an exact-case
        /// property before trying a case-insensitive match, so S3Documents and s3Documents each
        /// receive their own key.
        /// </summary>
        public bool S3Documents { get; set; }
        public bool S3Audit { get; set; }
        public bool S3Migrated { get; set; }
        public bool s3Migrated { get; set; }
        public bool s3Documents { get; set; }
        public bool s3Audit { get; set; }
        public bool solo { get; set; }
    }

    public class Acls
    {
    }

    public class Document
    {
        public string documentId { get; set; }
        public string name { get; set; }
        public object[] anchors { get; set; }
        public object[] annotations { get; set; }
        public string originalDocumentId { get; set; }
        public string documentLabel { get; set; }
        public Field[] fields { get; set; }
    }

    public class Field
    {
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
        public string name { get; set; }
        public bool visible { get; set; }
        public bool locked { get; set; }
        public bool assignable { get; set; }
        public bool merged { get; set; }
        public bool signed { get; set; }
        public bool declined { get; set; }
        public string page { get; set; }
    }

    /// <summary>
    /// Within this namespace the name Action resolves to this class rather than System.Action,
    /// because types in the enclosing namespace take precedence over using imports. It serves both
    /// as a request step and as a returned action.
    /// </summary>
    public class Action
    {
        public string id { get; set; }
        public int step { get; set; }
        public string type { get; set; }
        public string status { get; set; }
        public DateTime? statusDate { get; set; }
        /// <summary>
        /// ref is a C# keyword, so the property is named Ref and mapped back to the key ref.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ref")]
        public string Ref { get; set; }
        public string mode { get; set; }
        public object[] secondFactorUsed { get; set; }
        public Declinereason declineReason { get; set; }
        public Signer signer { get; set; }
    }

    public class Declinereason
    {
    }

    public class Signer
    {
        public string type { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string[] amr { get; set; }
        public string lang { get; set; }
        public string secretQuestion { get; set; }
        public string secretAnswer { get; set; }
        public string isSecretAnswerChanged { get; set; }
        public string subjectDN { get; set; }
    }

    /// <summary>
    /// ConsignoAPI.Login fills only Username and Password, leaving TenantId null.
    /// </summary>
    public class Login
    {
        [Newtonsoft.Json.JsonProperty("username")]
        public string Username { get; set; }

        [Newtonsoft.Json.JsonProperty("password")]
        public string Password { get; set; }

        [Newtonsoft.Json.JsonProperty("tenantId")]
        public string TenantId { get; set; }
    }
}

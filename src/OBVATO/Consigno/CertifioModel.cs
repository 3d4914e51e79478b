/*
 * Data shapes for the JSON that GetCertifioExt in ConsignoAPI reads back: a CertifioResponse wraps
 * a message, an empty parameters object and an array of CertifioModel entries, each of which can
 * carry a bilingual ProductName.
 */
using Newtonsoft.Json;
using System;

namespace OBVATO.Consigno
{
    public class CertifioResponse
    {
        public string msg { get; set; }
        public Parameters parameters { get; set; }
        public CertifioModel[] response { get; set; }
    }

    /// <summary>
    /// JsonProperty maps each camelCase key to a PascalCase property. Id is a Guid, so a value that
    /// does not parse as one makes deserialization throw, and GetCertifioExt turns that into
    /// ErrorUnspecified.
    /// </summary>
    public class CertifioModel
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("subjectDN")]
        public string SubjectDN { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("product")]
        public string Product { get; set; }

        [JsonProperty("certStatus")]
        public string CertStatus { get; set; }

        [JsonProperty("certSigningStatus")]
        public string CertSigningStatus { get; set; }

        [JsonProperty("productName")]
        public ProductName ProductName { get; set; }

        [JsonProperty("productType")]
        public string ProductType { get; set; }

        [JsonProperty("orgName")]
        public string OrgName { get; set; }

        [JsonProperty("orgShortName")]
        public string OrgShortName { get; set; }

        [JsonProperty("pkiName")]
        public string PkiName { get; set; }

        [JsonProperty("cloud")]
        public bool Cloud { get; set; }
    }

    /// <summary>
    /// Holds the English and French text found under the keys en and fr.
    /// </summary>
    public class ProductName
    {
        [JsonProperty("en")]
        public string En { get; set; }

        [JsonProperty("fr")]
        public string Fr { get; set; }
    }
}

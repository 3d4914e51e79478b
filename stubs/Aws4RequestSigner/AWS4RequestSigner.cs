// Stand-in for Aws4RequestSigner.AWS4RequestSigner (not served): signs an HTTP request with AWS Signature
// Version 4 (the public AWS signing process): it sets the host, x-amz-date and x-amz-content-sha256 headers
// and an Authorization header computed from the canonical request, the credential scope and the secret key.
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Aws4RequestSigner
{
    public class AWS4RequestSigner
    {
        private const string c_Algorithm = "AWS4-HMAC-SHA256";
        private readonly string m_AccessKey;
        private readonly string m_SecretKey;

        public AWS4RequestSigner(string accessKey, string secretKey)
        {
            m_AccessKey = accessKey ?? throw new ArgumentNullException(nameof(accessKey));
            m_SecretKey = secretKey ?? throw new ArgumentNullException(nameof(secretKey));
        }

        /// <summary>
        /// This stub signs only the host, x-amz-content-sha256 and x-amz-date headers, so any other
        /// header on the request is outside the signature, and it accepts an empty service or
        /// region. The library's Sign signs every header the request carries and throws for an
        /// empty service or region.
        /// </summary>
        public async Task<HttpRequestMessage> Sign(HttpRequestMessage request, string service, string region)
        {
            DateTime now = DateTime.UtcNow;
            Uri uri = request.RequestUri;
            string amzDate = now.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture);
            string dateStamp = now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            byte[] body = request.Content == null ? new byte[0] : await request.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            string payloadHash = Hex(Sha256(body));

            request.Headers.Host = uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port;
            request.Headers.Remove("x-amz-date");
            request.Headers.Remove("x-amz-content-sha256");
            request.Headers.Add("x-amz-date", amzDate);
            request.Headers.Add("x-amz-content-sha256", payloadHash);

            var headers = new[]
            {
                Tuple.Create("host", request.Headers.Host),
                Tuple.Create("x-amz-content-sha256", payloadHash),
                Tuple.Create("x-amz-date", amzDate),
            };
            string canonicalHeaders = string.Concat(headers.Select(x => x.Item1 + ":" + x.Item2.Trim() + "\n"));
            string signedHeaders = string.Join(";", headers.Select(x => x.Item1));
            string canonicalRequest = request.Method.Method + "\n" + CanonicalPath(uri) + "\n" + CanonicalQuery(uri) + "\n"
                + canonicalHeaders + "\n" + signedHeaders + "\n" + payloadHash;

            string scope = dateStamp + "/" + region + "/" + service + "/aws4_request";
            string stringToSign = c_Algorithm + "\n" + amzDate + "\n" + scope + "\n" + Hex(Sha256(Encoding.UTF8.GetBytes(canonicalRequest)));

            byte[] key = Hmac(Encoding.UTF8.GetBytes("AWS4" + m_SecretKey), dateStamp);
            key = Hmac(key, region);
            key = Hmac(key, service);
            key = Hmac(key, "aws4_request");
            string signature = Hex(Hmac(key, stringToSign));

            request.Headers.TryAddWithoutValidation("Authorization",
                c_Algorithm + " Credential=" + m_AccessKey + "/" + scope + ", SignedHeaders=" + signedHeaders + ", Signature=" + signature);
            return request;
        }

        /// <summary>The path with each segment URI-encoded once, as the signing process asks.</summary>
        private static string CanonicalPath(Uri uri)
        {
            string path = uri.AbsolutePath;
            if (string.IsNullOrEmpty(path))
                return "/";
            return string.Join("/", path.Split('/').Select(x => Encode(Uri.UnescapeDataString(x))));
        }

        /// <summary>The query parameters sorted by name, then value, each name and value URI-encoded.</summary>
        private static string CanonicalQuery(Uri uri)
        {
            string query = uri.Query.TrimStart('?');
            if (query.Length == 0)
                return string.Empty;
            var pairs = query.Split('&').Where(x => x.Length > 0).Select(x =>
            {
                int i = x.IndexOf('=');
                string name = Uri.UnescapeDataString(i < 0 ? x : x.Substring(0, i));
                string value = i < 0 ? string.Empty : Uri.UnescapeDataString(x.Substring(i + 1));
                return Tuple.Create(Encode(name), Encode(value));
            });
            return string.Join("&", pairs.OrderBy(x => x.Item1, StringComparer.Ordinal).ThenBy(x => x.Item2, StringComparer.Ordinal)
                .Select(x => x.Item1 + "=" + x.Item2));
        }

        /// <summary>RFC 3986 encoding: only letters, digits and -_.~ stay as they are.</summary>
        private static string Encode(string value)
        {
            var result = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                    result.Append(c);
                else
                    result.Append('%').Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return result.ToString();
        }

        private static byte[] Sha256(byte[] data)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(data);
        }

        private static byte[] Hmac(byte[] key, string data)
        {
            using (var hmac = new HMACSHA256(key))
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(data));
        }

        private static string Hex(byte[] data)
        {
            return string.Concat(data.Select(x => x.ToString("x2", CultureInfo.InvariantCulture)));
        }
    }
}

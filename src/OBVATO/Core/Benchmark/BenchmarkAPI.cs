using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.MesuroMaitre.DataContracts;

namespace OBVATO.Core.Benchmark
{
    /// <summary>
    /// Client of the benchmark service, at the address of the benchmark module's settings
    /// (BenchmarkAPIURL): the firm's monthly data is posted to it, and the results of an office or
    /// a province are asked of it with a form. The service itself is outside this program.
    /// </summary>
    public static class BenchmarkAPI
    {
        public const string c_BenchmarkPath = "benchmark";
        public const string c_OfficePath = "office";
        public const string c_ProvincePath = "province";

        private static readonly HttpClient s_client = new HttpClient();

        /// <summary>
        /// Posts one month of benchmark data (a serialized BenchmarkEvent); a refusal of the
        /// service throws.
        /// </summary>
        public static void PostBenchmark(string benchmark, Context context)
        {
            string body = Post(context, c_BenchmarkPath, benchmark);
            BenchmarkStatus status = String.IsNullOrWhiteSpace(body) ? null : JsonConvert.DeserializeObject<BenchmarkStatus>(body);
            // A status whose code is not a success code (2xx) is a refusal, even with HTTP 200.
            if (status != null && status.Code != 0 && (status.Code < 200 || status.Code > 299))
                throw new InvalidOperationException(String.Format("Benchmark refused ({0}): {1}", status.Code, status.Message));
        }

        public static List<BenchmarkResult> GetOfficeResults(GetOfficeForm form, Context context)
        {
            return GetResults(context, c_OfficePath, form);
        }

        public static List<BenchmarkResult> GetProvinceResults(GetProvinceForm form, Context context)
        {
            return GetResults(context, c_ProvincePath, form);
        }

        private static List<BenchmarkResult> GetResults(Context context, string path, BaseForm form)
        {
            string body = Post(context, path, JsonConvert.SerializeObject(form));
            return JsonConvert.DeserializeObject<List<BenchmarkResult>>(body) ?? new List<BenchmarkResult>();
        }

        /// <summary>
        /// Posts JSON to a path under the service address and returns the answer's body; an error
        /// status, or no address set, throws.
        /// </summary>
        private static string Post(Context context, string path, string json)
        {
            BenchmarkModule module = BenchmarkModule.GetModule(context);
            string baseUrl = module == null ? null : module.GetBenchmarkAPIURL();
            if (String.IsNullOrEmpty(baseUrl))
                throw new InvalidOperationException("The benchmark service address (BenchmarkAPIURL) is not set.");

            var url = new Uri(new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/"), path);
            using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
            using (HttpResponseMessage response = s_client.PostAsync(url, content).Result)
            {
                string body = response.Content == null ? String.Empty : response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException(String.Format("{0} {1}: {2}", (int)response.StatusCode, response.ReasonPhrase, body));
                return body;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Security;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.RENBEDOR.RENBEDORSoap;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;

namespace OBVATO.RENBEDOR
{
    public static class Utils
    {

        /// <summary>
        /// 65536 * 100 = 6,553,600 bytes, about 6.5 MB for each response.
        /// </summary>
        public const long c_MaxReceivedMessageSize = 65536 * 100;//in bytes max 6,5 MB
        public const int c_ReaderQuotas = 999999;//in number of array elements

        /// <summary>
        /// Provides the EndpointAddress for use by the web services client. (Required for services requiring WS-Addressing).
        /// </summary>
        private static EndpointAddress endpoint;

        static Logger m_logger;

        /// <summary>
        /// get the currently configurated endpoint
        /// renbedor endpoint address is maintained in RENBEDORModule
        /// </summary>
        /// <returns></returns>
        public static EndpointAddress GetRENBEDOREndpointAddress(Context context)
        {
            // The endpoint is cached for the whole process, so later URL or mode changes take
            // effect only after a restart.
            if (endpoint == null)
            {
                RENBEDORModule module = RENBEDORModule.GetRENBEDORModule(context);
                if (module != null)
                {
                    if (!string.IsNullOrEmpty(module.RENBEDORServiceURL))
                    {
                        endpoint = new EndpointAddress(module.RENBEDORServiceURL);
                    }
                }
            }
            return endpoint;
        }

        public static System.ServiceModel.Channels.Binding GetBinding()
        {
            System.ServiceModel.Channels.Binding result;
            //important the webservice gateway will close the connection when 
            //security mode will not be BasicHttpSecurityMode.Transport => basicHttpBinding implementation                        
            var basicHttpBinding = new BasicHttpsBinding();
            basicHttpBinding.Name = "RENBEDORSoapSoapBinding";

            // The gateway closes the connection unless transport (HTTPS) security is used.
            basicHttpBinding.Security.Mode = BasicHttpsSecurityMode.Transport;
            basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            basicHttpBinding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.Certificate;
            basicHttpBinding.TextEncoding = System.Text.Encoding.UTF8;
            basicHttpBinding.MaxReceivedMessageSize = Utils.c_MaxReceivedMessageSize;
            basicHttpBinding.ReaderQuotas.MaxDepth = Utils.c_ReaderQuotas;
            basicHttpBinding.ReaderQuotas.MaxStringContentLength = Utils.c_ReaderQuotas;
            basicHttpBinding.ReaderQuotas.MaxArrayLength = Utils.c_ReaderQuotas;
            basicHttpBinding.ReaderQuotas.MaxBytesPerRead = Utils.c_ReaderQuotas;
            basicHttpBinding.ReaderQuotas.MaxNameTableCharCount = Utils.c_ReaderQuotas;

            result = basicHttpBinding;
            return result;
        }

        /// <summary>
        /// Gets the string value for the specified field.
        /// </summary>
        /// <param name="corpFields">The corporation fields.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>The field value in a string.</returns>
        public static string GetFieldValue(Dictionary<string, string> corpFields, string fieldName)
        {
            string result = string.Empty;

            if (corpFields.ContainsKey(fieldName))
            {
                result = corpFields[fieldName];
            }

            return result;
        }

        /// <summary>
        /// Gets the boolean value for the specified field.
        /// </summary>
        /// <param name="corpFields">The corporation fields.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>The field value in a boolean.</returns>
        public static bool GetBooleanFieldValue(Dictionary<string, string> corpFields, string fieldName)
        {
            bool result = false;

            if (corpFields.ContainsKey(fieldName))
            {
                string fieldValue = corpFields[fieldName];
                // Only the lowercase text "true" counts as true. "True" and "1" count as false.
                if (fieldValue == "true") result = true;
            }

            return result;
        }

        /// <summary>
        /// Gets the DateTime value for the specified field.
        /// </summary>
        /// <param name="corpFields">The corporation fields.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="dateFormat">The date format to be used for parsing the field into a DateTime value.</param>
        /// <param name="provider">An IFormatProvider used for mapping the dateFormat to the right culture.</param>
        /// <returns>The field value in a DateTime? pr null.</returns>
        public static DateTime? GetDateTimeFieldValue(Dictionary<string, string> corpFields, string fieldName, string dateFormat, IFormatProvider provider)
        {
            DateTime? result = null;

            if (corpFields.ContainsKey(fieldName))
            {
                string fieldValue = corpFields[fieldName];
                // A value that cannot be parsed gives null, the same as a missing field.
                result = ParseDateTime(corpFields[fieldName], dateFormat, provider);
            }

            return result;
        }

        /// <summary>
        /// Tries to the convert a string into a DateTime value.
        /// </summary>
        /// <param name="dateTime">The string representation of the date to convert.</param>
        /// <param name="dateFormat">The date format to be used for parsing the string into a DateTime value.</param>
        /// <param name="provider">An IFormatProvider used for mapping the dateFormat to the right culture.</param>
        /// <returns>A DateTime value or null if the conversion cannot be performed.</returns>
        public static DateTime? ParseDateTime(string dateTime, string dateFormat, IFormatProvider provider)
        {
            DateTime parsedResult;
            // Tries the exact format first. If that fails, it falls back to a lenient parse with
            // the current culture.
            if (DateTime.TryParseExact(dateTime, dateFormat, provider, System.Globalization.DateTimeStyles.None, out parsedResult))
            {
                return parsedResult;
            }
            else if (DateTime.TryParse(dateTime, out parsedResult))
            {
                return parsedResult;
            }
            return null;
        }

        /// <summary>
        /// Set the security policy.
        /// </summary>
        public static void SetCertificatePolicy(string url)
        {
            // Validate endpoint with method logger
            using (LoggerHelper.CreateMethodLogger(Log, "SetCertificatePolicy(url)"))
            {
                // Validate security mode
                System.Net.ServicePointManager.ServerCertificateValidationCallback
                    = new System.Net.Security.RemoteCertificateValidationCallback(RemoteCertificateValidate);
            }
        }

        /// <summary>
        /// Checks the remote certificate.
        /// </summary>
        private static bool RemoteCertificateValidate(
                                                object sender,
                                                X509Certificate cert,
                                                X509Chain chain,
                                                System.Net.Security.SslPolicyErrors error)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "RemoteCertificateValidate(sender, cert, chain, error)"))
            {
                // Accepts the certificate only if there are no SSL policy errors at all.
                return error == System.Net.Security.SslPolicyErrors.None;
            }
        }

        public static string ConvertToRENBEDORPhoneNumber(string PhoneNumber )
        {
            // Only dashes are removed. Spaces and parentheses stay, and a null number throws.
            return PhoneNumber.Replace("-", "");
        }

        public static RENBEDORValue RENBEDORValue(int instance, string name, string value)
        {
            RENBEDORValue renbedorValue = new RENBEDORValue();
            renbedorValue.instance = instance;
            renbedorValue.name = name;
            // A null value is stored as an empty string.
            if (value == null)
                renbedorValue.value = string.Empty;
            else
                renbedorValue.value = value;
            return renbedorValue;
        }

        public static RENBEDORGroup RENBEDORGroup(int instance, string name, RENBEDORGroup[] groups, RENBEDORValue[] values)
        {
            RENBEDORGroup renbedorGroup = new RENBEDORGroup();
            renbedorGroup.instance = instance;
            renbedorGroup.name = name;
            renbedorGroup.groups = groups;
            renbedorGroup.values = values;
            return renbedorGroup;
        }

        public static RENBEDORData RENBEDORData(RENBEDORGroup[] groups, params RENBEDORValue[] values)
        {
            RENBEDORData renbedorData = new RENBEDORData();
            renbedorData.groups = groups;
            renbedorData.values = values;
            return renbedorData;
        }

        /// <summary>
        /// static private property to get the logger.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null) m_logger = Logger.GetLogger("RENBEDOR.Utils");

                return m_logger;
            }
        }
    }
}

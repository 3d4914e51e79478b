/*
 * Resolves an employee's matter id with a single GET to a route formatted with the employee id,
 * and reads the body as a JSON integer.
 */
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    public class ATEmployee
    {
        #region URL's

        public const string c_EmployeeListURL = "api/employees";
        public const string c_EmployeeLastModDateURL = "api/employees/last-mod-date";
        public const string c_EmployeeMatterIdURL = "api/employee/matter-id/{0}";
        #endregion
        public static int GetEmployeeMatter(AlvoBexClient api, int employeeId)
        {
            // Zero is returned both when not connected and when the request or the parse throws; a
            // body of 42 yields 42.
            int r = 0;
            if (api.IsConnected())
            {
                try
                {
                    Request request = new Request(string.Format(c_EmployeeMatterIdURL, employeeId));
                    r = JsonConvert.DeserializeObject<int>(api.Get(request).Body);
                }
                catch
                {
                }
            }
            return r;
        }
    }
}

/*
 * Request base holding an application ID and a date range, shared by the lookup forms.
 */
using System;

namespace OBVATO.MesuroMaitre.DataContracts
{
    public class BaseForm
    {
        public string ApplicationId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}

/*
 * List filter with one optional SyncDate, which is null when unset.
 */
using System;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class DataSynchroForm : ListForm
    {
        public DateTime? SyncDate { get; set; }
    }
}

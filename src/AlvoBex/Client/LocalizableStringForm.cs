/*
 * A localizable string made of key-value items, plus an id and a system id.
 */
using System.Collections.Generic;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class LocalizableStringForm
    {
        public List<KeyValueForm> Items { get; set; }
        public int Id { get; set; }
        public int SystemId { get; set; }
    }
}

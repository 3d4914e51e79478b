/*
 * A string held as a list of key and value entries, with its own Id and SystemId.
 */
using System.Collections.Generic;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace AlvoBex.Client
{
    public class LocalizableStringViewModel
    {

        public List<KeyValueViewModel> items { get; set; }

        public int Id { get; set; }

        public int SystemId { get; set; }
    }
}

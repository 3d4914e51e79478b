/*
 * Date and time format strings for the user, with DateFormatRaw kept beside DateFormat.
 */
namespace AlvoBex.Client
{
    public class DateFormatsViewModel
    {
        public string DateFormat { get; set; }

        public string DateFormatRaw { get; set; }

        public string TimeFormat { get; set; }
    }
}

/*
 * Maps a job's state to an icon Style for WPF binding. Completed, Planned, Running and WithError
 * each take a named Style from the shared core resource dictionary, and any other state or any
 * non-state value yields null. The conversion is one-way, since ConvertBack throws.
 */
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Globalization;
using System.Windows;

namespace JEWebClient
{
    /// <summary>
    /// Summary description for JobStateStyleConverter.
    /// </summary>
    public class JobStateStyleConverter : JCBaseConverter
    {
        public JobStateStyleConverter()
        {
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Enum && value is JobItem.JobState)
            {
                switch ((JobItem.JobState)value)
                {
                    case JobItem.JobState.Completed:
                        // The as cast yields null rather than throwing when the entry is not a
                        // Style.
                        return Singleton<JCCoreResource>.Instance.Dictionary["CheckMarkIcon"] as Style;
                    case JobItem.JobState.Planned:
                        return Singleton<JCCoreResource>.Instance.Dictionary["IsActivityActiveIcon"] as Style;
                    case JobItem.JobState.Running:
                        return Singleton<JCCoreResource>.Instance.Dictionary["ProcessIcon"] as Style;
                    case JobItem.JobState.WithError:
                        return Singleton<JCCoreResource>.Instance.Dictionary["FatCloseIcon"] as Style;
                }
            }
            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Cannot convert back!");
        }
    }
}

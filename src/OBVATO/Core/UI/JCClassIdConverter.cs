/*
 * Turns an integer class id into its label by looking it up in the static classIds table of
 * JCClassificationDefLinkCollectionModel. Input that is null, not an int or has no match becomes
 * an empty string.
 */
namespace OBVATO.Core.UI
{
  using System;
  using System.Globalization;
  using System.Linq;

  public class JCClassIdConverter : JCBaseConverter
  {
    public JCClassIdConverter()
    {
    }

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value != null &&
        value is int)
      {
        // If several entries share an id, the first one wins. For example, with ("X", 5) in the
        // table, 5 gives "X" and 7 gives "".
        var classIdItem = JCClassificationDefLinkCollectionModel.classIds.FirstOrDefault(x => x.Item2 == (int)value);
        if (classIdItem != null)
        {
          return classIdItem.Item1;
        }
      }

      return string.Empty;
    }

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException("Cannot convert back!");
    }
  }
}

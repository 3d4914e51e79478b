/*
 * Holds the settings for one grid column as plain get/set properties, with no logic of its own.
 * The constructor fills in the name, binding, column type, filter flags and converter, and sets
 * defaults for read-only state and alignment. Every other property keeps its language default
 * (null or false) until a caller or subclass assigns it after construction.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace OBVATO.Core.UI
{
   /// <summary>
   /// Describes one grid column: binding, type, filtering, sorting, formatting, footer and
   /// visibility settings.
   /// </summary>
   public abstract class JCColumnDefinition
   {
      #region Initialization

      /// <summary>
      /// The optional arguments leave filtering off, the custom filter off and the converter unset,
      /// so a bare call yields a plain column that cannot be filtered.
      /// </summary>
      public JCColumnDefinition(string name, string bindingName, JCColumnDefinition.ColumnType type,
                        bool canBeFiltered = false, bool isCustomFilter = false, IValueConverter converter = null, object converterParameter = null)
      {
         Name = name;
         BindingName = bindingName;
         Type = type;
         CanBeFiltered = canBeFiltered;
         IsCustomFilter = isCustomFilter;
         Converter = converter;
         ConverterParameter = converterParameter;

         // Default value
         IsReadOnly = true;
         // Cells stretch across the column width and align to the top, so multi-line rows read
         // from their first line; callers can change either after construction.
         HorizontalAlignment = HorizontalAlignment.Stretch;
         VerticalAlignment = VerticalAlignment.Top;

         // Null leaves font, brush and name function unset.
         FontFamily = null;
         Foreground = null;
         NameFunc = null;
      }
      #endregion

      #region Public Properties

      public string Name { get; set; }

      public JCFilter.GetNameFunc NameFunc { get; set; }

      public string BindingName { get; set; }

      public JCColumnDefinition.ColumnType Type { get; set; }

      public bool CanBeFiltered { get; set; }

      public bool IsCustomFilter { get; set; }

      public IValueConverter Converter { get; set; }
      public object ConverterParameter { get; set; }


      /// <summary>
      /// Null width limits leave the grid's own sizing in place.
      /// </summary>
      public double? Width { get; set; }

      public double? MinWidth { get; set; }

      public double? MaxWidth { get; set; }

      public FontFamily FontFamily { get; set; }

      public Brush Foreground { get; set; }
      /// <summary>
      /// These three are never set by the constructor, so they start as null like Foreground
      /// itself.
      /// </summary>
      public string ForegroundBindingName { get; set; }
      public IValueConverter ForegroundConverter { get; set; }
      public object ForegroundConverterParameter { get; set; }
      /// <summary>
      /// The constructor sets this to true, so a column stays non-editable unless a caller sets it
      /// to false after construction.
      /// </summary>
      public bool IsReadOnly { get; set; }

      #region Editable Columns

      /// <summary>
      /// Called with the row's data context and this column definition when editing starts.
      /// </summary>
      public StartEditDelegate StartEdit { get; set; }

      public string StringFormat { get; set; }

      #endregion
      #region Sort

      /// <summary>
      /// This is never set in the constructor, so sorting is off by default.
      /// </summary>
      public bool IsSortable { get; set; }

      /// <summary>
      /// Sorting path, used separately from BindingName.
      /// </summary>
      public string SortPathMember { get; set; }

      public IValueConverter SortConverter { get; set; }

      #endregion

      /// <summary>
      /// This is never set in the constructor, so it starts false.
      /// </summary>
      public bool ValidateOnError { get; set; }

      public string ColumnVisibilityBinding { get; set; }
      public IValueConverter VisibilityConverter { get; set; }


      #region Enums

      public enum ColumnType
      {
         Text,
         Date,
         Bool,
         Integer,
         Decimal,
         StringList,
         Array,
         Command,
         IdNumberDesc,
         List,
         Enum,
         Phone,
         Icon,
         Search
      }

      #endregion

      public HorizontalAlignment HorizontalAlignment { get; set; }
      public VerticalAlignment VerticalAlignment { get; set; }
      public Style HeaderStyle { get; set; }

      public string UniqueTag { get; set; }

      public string ColumnConfigurationTitle { get; set; }

      /// <summary>
      /// This is never set in the constructor, so it starts false.
      /// </summary>
      public bool AlwaysVisible { get; set; }

      public string CellVisibilityBinding { get; set; }

      #region Footer
      /// <summary>
      /// This declares the type of StartEdit even though it sits in the Footer region.
      /// </summary>
      public delegate void StartEditDelegate(object dataContext, JCColumnDefinition columnDefinition);

      /// <summary>
      /// These mirror the cell's binding, converter, parameter and format for the footer, and all
      /// start null.
      /// </summary>
      public string FooterBindingName { get; set; }
      public IValueConverter FooterConverter { get; set; }
      public object FooterConverterParameter { get; set; }
      public string FooterStringFormat { get; set; }

      #endregion

      #endregion
   }
}

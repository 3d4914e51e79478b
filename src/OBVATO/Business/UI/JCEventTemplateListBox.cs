/*
 * Provides the view models and converters behind the event template editors. Assignee and event
 * template collections can be made read-only, which blocks add and remove. Lookup lists such as
 * roles and activity states are loaded from classification data on first access and cached for the
 * model's lifetime. The commands in this file sort templates by delay, which a converter turns
 * into minutes, and resolve activity definitions from search text.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Language;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
   /// <summary>
   /// Edits the assignees of a single event template. Each row it adds is attached to that
   /// template.
   /// </summary>
   public class JCEventTAssigneeCollectionModel : JCBusinessObjectCollectionView<EventTAssignee>
   {
      private EventTemplate m_template;

      public JCEventTAssigneeCollectionModel(ObservableCollection<EventTAssignee> collection, EventTemplate template, bool isReadOnly, Context context, JCContainerManager containerManager = null)
         : base(collection, false, context, containerManager)
      {
         this.ModelUniqueTag = "JCEventTAssigneeCollectionModel";
         m_template = template;
         // Set only here and exposed without a setter, so the read-only state is fixed for the
         // model's lifetime.
         m_IsReadOnly = isReadOnly;
      }

      public bool IsReadOnly
      {
         get
         {
            return m_IsReadOnly;
         }
      }

      public List<ClassificationItem> IntervenorRoles
      {
         get
         {
            // Loaded once per model and cached. If the definition has no items, the result is an
            // empty list rather than null.
            if (m_IntervenorRoles == null)
            {
               List<OBVATO.Core.DataObjects.ClassificationItem> roles = new List<OBVATO.Core.DataObjects.ClassificationItem>();
               OBVATO.Core.DataObjects.ClassificationDef _tmpDef = new OBVATO.Core.DataObjects.ClassificationDef(Context);
               // Loads the classification definition whose SystemId equals the intervenor role
               // system.
               _tmpDef.Load(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.ListEntity.ClassificationDefs, OBVATO.Core.DataObjects.ClassificationDefAttributes.SystemId
                  , OBVATO.Classes.ClassificationSystemIds.IntervenorRole, OBVATO.Core.Filter.Criterion.Operators.Equal, null));
               if (_tmpDef.Items.Count > 0)
               {
                  // Flattens the item hierarchy, keeps only selectable items and sorts them by
                  // PathValue.
                  roles.AddRange(_tmpDef.Items.GetFlatDictionaryItems().Select(x => x.Value).Where(x => x.IsSelectable).OrderBy(x => x.PathValue));
               }
               m_IntervenorRoles = roles;
            }
            return m_IntervenorRoles;
         }
      }

      public List<ClassificationItem> ColleguesRoles
      {
         get
         {
            // Same loading as IntervenorRoles, but for the colleague role classification system.
            if (m_ColleguesRoles == null)
            {
               List<OBVATO.Core.DataObjects.ClassificationItem> roles = new List<OBVATO.Core.DataObjects.ClassificationItem>();
               OBVATO.Core.DataObjects.ClassificationDef _tmpDef = new OBVATO.Core.DataObjects.ClassificationDef(Context);
               _tmpDef.Load(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.ListEntity.ClassificationDefs, OBVATO.Core.DataObjects.ClassificationDefAttributes.SystemId
                  , OBVATO.Classes.ClassificationSystemIds.ColleagueRole, OBVATO.Core.Filter.Criterion.Operators.Equal, null));
               if (_tmpDef.Items.Count > 0)
               {
                  roles.AddRange(_tmpDef.Items.GetFlatDictionaryItems().Select(x => x.Value).Where(x => x.IsSelectable).OrderBy(x => x.PathValue));
               }
               m_ColleguesRoles = roles;
            }
            return m_ColleguesRoles;
         }
      }

      protected override bool CanExecuteAddItem(object parameter)
      {
         // Read-only short-circuits before the base checks, so the add command is disabled
         // whatever the base would allow.
         if (IsReadOnly)
            return false;
         return base.CanExecuteAddItem(parameter);
      }

      protected override void ExecuteAddItem(object parameter)
      {
         // Builds the assignee directly instead of going through CreateNewItem, links it to the
         // owning template and defaults its type to Intervenor.
         EventTAssignee t = new EventTAssignee();
         t.Event = this.m_template;
         t.AssigneeType = Core.AssigneeType.Intervenor;
         this.AddItem(t);
      }

      protected override bool CanExecuteRemoveItem(object parameter)
      {
         if (IsReadOnly)
            return false;
         return base.CanExecuteRemoveItem(parameter);
      }
      bool m_IsReadOnly;
      List<ClassificationItem> m_IntervenorRoles;
      List<ClassificationItem> m_ColleguesRoles;
   }

   /// <summary>
   /// Edits the event templates of one timetable template. It also exposes activity-state lookups,
   /// delay sorting and activity definition search for the editor.
   /// </summary>
   public class JCEventTemplateCollectionModel : JCBusinessObjectCollectionView<EventTemplate>, IJCToolbarMenu
   {
      private SortDescription m_DelayASC = new SortDescription("Delay", ListSortDirection.Ascending);
      private ICommand m_SearchActivityDefCommand;
      private ICommand m_ListActivityDefCommand;


      public JCEventTemplateCollectionModel(ObservableCollection<EventTemplate> collection, TimetableTemplate timetable, bool isReadOnly, Context context, JCContainerManager containerManager = null)
               : base(collection, false, context, containerManager)
      {
         this.ModelUniqueTag = "JCEventTemplateCollectionModel";
         // The timetable is kept so that CreateNewItem can seed each new event template from it.
         m_Timetable = timetable;
         m_IsReadOnly = isReadOnly;
      }

      public bool IsReadOnly
      {
         get
         {
            return m_IsReadOnly;
         }
      }

      public string ListTypeName
      {
         get
         {
            return "event_template_description";
         }
      }

      protected override object GetId(object item)
      {
         return (item as EventTemplate).Id;
      }

      public ClassificationItemCollection ActivityStates
      {
         get
         {
            // Loading takes two steps. First it collects the ids of every definition with the
            // activity status system id, then it loads all items whose ClassificationDefId is in
            // that set. The result is cached after the first read.
            if( m_ActivityStates == null)
            {
               // Retrieve activity states according to the classification system Id
               m_ActivityStates = new ClassificationItemCollection(Context);
               ClassificationDefCollection defs = new ClassificationDefCollection(Context);
               List<int> defIds = defs.GetIds(StandardAttributes.Id, new OBVATO.Core.Filter.Criterion(ListEntity.ClassificationDefs,
                  ClassificationDefAttributes.SystemId, OBVATO.Classes.ClassificationSystemIds.ActivityStatus, OBVATO.Core.Filter.Criterion.Operators.Equal, null));

               m_ActivityStates.Load(new OBVATO.Core.Filter.Criterion(ListEntity.ClassificationItems, ClassificationItemAttributes.ClassificationDefId,
                  defIds.ToArray(), OBVATO.Core.Filter.Criterion.Operators.In, null));
            }
            return m_ActivityStates;
         }
      }

      protected override object CreateNewItem(object parameter)
      {
         // New rows are initialised from the owning timetable by BTEventTemplate rather than
         // created empty.
         return Core.BusinessTools.BTEventTemplate.InitializeEventTemplateFromTimetable(m_Timetable);
      }

      protected override bool CanExecuteAddItem(object parameter)
      {
         if (IsReadOnly)
            return false;
         return base.CanExecuteAddItem(parameter);
      }

      protected override bool CanExecuteRemoveItem(object parameter)
      {
         if (IsReadOnly)
            return false;
         return base.CanExecuteRemoveItem(parameter);
      }

      private EventTemplateCollection Events
      {
         get
         {
            // Yields null when the underlying collection is not an EventTemplateCollection.
            return base.Collection as EventTemplateCollection;
         }
      }

      public ICommand OrderByDelayCommand
      {
         get
         {
            if (this.m_OrderByDelayCommand == null)
            {
               // Created lazily on first access and cached.
               m_OrderByDelayCommand = new NamedRelayCommand("Add Event Template", ExecuteOrderByDelayCommand, CanExecuteOrderByDelayCommand, 0, OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Read);
            }
            return m_OrderByDelayCommand;
         }
      }

      /// <summary>
      /// Replaces any existing CustomSort with a comparer over the converted minute values. For
      /// example, a template with a 10 Day delay (14400) sorts before one with a 2 Week delay
      /// (20160).
      /// </summary>
      private void ExecuteOrderByDelayCommand(object parameter)
      {
         ((ListCollectionView)this.CollectionView).CustomSort = new ComparerWithConverter(new EventTemplateSortingValueConverter(), ListSortDirection.Ascending, null); // the convert already translate the delay value to minute -> no need for custom direction
      }

      private bool CanExecuteOrderByDelayCommand(object parameter)
      {
         // Enabled only when there are at least two templates to order.
         return (base.Collection != null && base.Collection.Count > 1);
      }

      public ICommand SearchActivityDefCommand
      {
         get
         {
            if (this.m_SearchActivityDefCommand == null)
            {
               // The search command passes removeRefOnEmpty as true, so empty search text clears
               // the activity definition.
               m_SearchActivityDefCommand = new RelayCommand((x) => { SetActivityDefinition(x as JCObjectDependancySelectionControl.CommandParameter); });
            }
            return m_SearchActivityDefCommand;
         }
      }

      public ICommand ListActivityDefCommand
      {
         get
         {
            if(this.m_ListActivityDefCommand == null)
            {
               // The list command passes false, so the lookup runs even when the search text is
               // empty.
               m_ListActivityDefCommand = new RelayCommand((x) => { SetActivityDefinition(x as JCObjectDependancySelectionControl.CommandParameter,false); });
            }
            return m_ListActivityDefCommand;
         }
      }

      /// <summary>
      /// Expects a non-null parameter whose Data is a JCEventTemplateModel, because param, item and
      /// item.Data are dereferenced without checks.
      /// </summary>
      private void SetActivityDefinition(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
      {
         var criteria = param.SearchString;
         var item = param.Data as JCEventTemplateModel;
         EventTemplate eventTemplate = item.Data;

         // The lookup runs when there is search text or when emptiness must not clear the
         // reference. Only empty text from the search command reaches the else branch.
         if (!String.IsNullOrEmpty(criteria) || !removeRefOnEmpty)
         {
            ActivityDefinition activityDefinition = EventHelper.LookForSimilarActivityCode(Context, criteria, removeRefOnEmpty);
            // The reference changes only when a definition is found and it differs from the
            // current one. When the lookup returns null, the existing id is kept.
            if (activityDefinition != null && eventTemplate.ActivityDefinitionId != activityDefinition.Id)
            {  // This triggers a binding 'refresh' on the JCObjectDependancySelectionControl -> Also updated the searchString text
               eventTemplate.ActivityDefinitionId = activityDefinition.Id;
               item.StringValue = activityDefinition.Description.Value;
            }
         }
         else
         {
            // An id of 0 leaves the template with no activity definition.
            eventTemplate.ActivityDefinitionId = 0;
         }
      }

      private TimetableTemplate m_Timetable;
      public ICommand m_OrderByDelayCommand;

      private bool m_IsReadOnly;
      private ClassificationItemCollection m_ActivityStates;

      private Core.UI.Behaviors.ICSRHandler m_CSRHandler;
      public Core.UI.Behaviors.ICSRHandler CSRHandler
      {
         get
         {
            // Created on first read with the model's Context unless one was assigned earlier.
            if (m_CSRHandler == null)
            {
               m_CSRHandler = new ValriRio.CSRHandler(Context);
            }
            return m_CSRHandler;
         }
         set
         {
            // Change notification is raised only when the reference actually changes.
            if (m_CSRHandler != value)
            {
               m_CSRHandler = value;
               this.NotifyPropertyChanged("CSRHandler");
            }
         }
      }
   }

   /// <summary>
   /// Turns an event template's delay into a total number of minutes, which the delay sort
   /// compares.
   /// </summary>
   public class EventTemplateSortingValueConverter : JCBaseConverter
   {
      public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         if(value != null && value is EventTemplate)
         {
            EventTemplate item = value as EventTemplate;
            var unit = item.DelayUnit;
            double input = System.Convert.ToDouble(item.Delay);
            // Convert to minute multiplier
            switch (unit)
            {
               // Day is 1440 minutes and Week is 10080. Month uses 43800, which is 525600 / 12,
               // and Year uses 525600, a 365-day year. Unlisted units are left as raw numbers,
               // like minutes. For example, a 3 Hour delay gives 180.
               case TimeUnits.Day:
                  input *= 1440;
                  break;
               case TimeUnits.Week:
                  input *= 10080;
                  break;
               case TimeUnits.Month:
                  input *= 43800;
                  break;
               case TimeUnits.Year:
                  input *= 525600;
                  break;
               case TimeUnits.Minute:
                  input *= 1;
                  break;
               case TimeUnits.Hour:
                  input *= 60;
                  break;
               default:
                  input *= 1;
                  break;
            }
            return input;
         }
         // Non-template values convert to null.
         return null;
      }

      /// <summary>
      /// One-way only. Bindings that write back through any converter in this file throw.
      /// </summary>
      public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException("Cannot convert back!");
      }
   }

   /// <summary>
   /// Multi-value converter that combines an event template and a bool into a JCEventTemplateModel.
   /// </summary>
   public class JCEventTemplateModelConverter : JCBaseConverter
   {
      public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         // Requires exactly two values typed EventTemplate and bool, in that order. Any other
         // input yields null.
         if (values != null && values.Length == 2 && values[0] is EventTemplate && values[1] is bool)
         {
            return new JCEventTemplateModel(values[0] as EventTemplate, (bool)values[1]);
         }
         return null;
      }

      public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException("Cannot convert back!");
      }
   }

   /// <summary>
   /// Maps event type enum values to color names for display.
   /// </summary>
   public class JCEventTemplateTypeColorConverter : JCEnumConverter
   {
      public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         if (value is Enum)
         {
            // Matching uses the member name, so any enum with these member names gets the same
            // colors. Prescription and StatLimit share red, and Meeting and Appointment share
            // cyan.
            switch (value.ToString())
            {
               case "Reminder":
                  return "Black";
               case "Court":
                  return "Blue";
               case "Agreement":
                  return "Orange";
               case "Collection":
                  return "Green";
               case "Prescription":
               case "StatLimit":
                  return "Red";
               case "Meeting":
               case "Appointment":
                  return "Cyan";
            }
         }
         // Non-enum values and unlisted names fall through to an empty string.
         return string.Empty;
      }

      public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException("Cannot convert back!");
      }
   }
}

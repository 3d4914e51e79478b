/*
 * Wraps one FormItemLink, taken from the base model's Data, for editing and display. Link-level
 * fields and the linked form item's fields are exposed as properties that write straight through
 * and raise change notifications only when the value differs. Settings are read from the form
 * item's MetaData, falling back to false, 0, empty or Undefined when MetaData is null. Actors,
 * roles, choices, guides, conditions and child links are built on first read and cached in fields,
 * so later changes to the metadata are not seen by this instance. Validation and error messages
 * extend the base results with those of the child links.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
  public class FormItemLinkCollectionItemModel : BusinessObjectModel
  {
    #region Fields
    /// <summary>
    /// Each lazily filled cache below stays null until its property is first read; after that, even
    /// an empty result is kept and never rebuilt.
    /// </summary>
    List<Tuple<int, string>> m_AvailableActors;
    List<Tuple<int, string>> m_AvailableRoles;
    List<Tuple<string, string>> m_AvailableChoices;
    GuideCollectionModel m_Guides;
    FormItemConditionCollection m_Conditions;
    FormItemLinkCollectionModel m_Childrens;
    #endregion Fields

    #region Constructors
    public FormItemLinkCollectionItemModel(FormItemLink link)
      : base(link)
    {
    }
    #endregion Constructors

    #region Properties
    #region Primitives
    public int FormId
    {
      get { return Link.FormId; }
      set
      {
        // The equality check avoids notifications when a binding writes back the same value.
        if (Link.FormId != value)
        {
          Link.FormId = value;
          NotifyPropertyChanged("FormId");
        }
      }
    }

    public int FormItemId
    {
      get { return Link.FormItemId; }
      set
      {
        if (Link.FormItemId != value)
        {
          Link.FormItemId = value;
          NotifyPropertyChanged("FormItemId");
        }
      }
    }

    public string Name
    {
      get { return Link.FormItem.Name; }
      set
      {
        // Name, Label, Type, Code and ServiceClassName live on Link.FormItem rather than on the
        // link itself, so editing them changes the shared form item.
        if (Link.FormItem.Name != value)
        {
          Link.FormItem.Name = value;
          NotifyPropertyChanged("Name");
        }
      }
    }

    public LocalizableString Label
    {
      get { return Link.FormItem.Label; }
      set
      {
        if (Link.FormItem.Label != value)
        {
          Link.FormItem.Label = value;
          NotifyPropertyChanged("Label");
        }
      }
    }

    public FormItemTypes Type
    {
      get { return Link.FormItem.ItemType; }
      set
      {
        if (Link.FormItem.ItemType != value)
        {
          Link.FormItem.ItemType = value;
          NotifyPropertyChanged("Type");
        }
      }
    }

    public string Code
    {
      get { return Link.FormItem.Code; }
      set
      {
        if (Link.FormItem.Code != value)
        {
          Link.FormItem.Code = value;
          NotifyPropertyChanged("Code");
        }
      }
    }

    public List<string> Codes
    {
      get { return Link.FormItem.Codes; }
    }

    /// <summary>
    /// name of the class in the attribute ref
    /// </summary>
    public string ServiceClassName
    {
      get { return Link.FormItem.ServiceClassName; }
      set
      {
        if (Link.FormItem.ServiceClassName != value)
        {
          Link.FormItem.ServiceClassName = value;
          NotifyPropertyChanged("ServiceClassName");
        }
      }
    }

    public int Rank
    {
      get { return Link.Rank; }
      set
      {
        if (Link.Rank != value)
        {
          Link.Rank = value;
          NotifyPropertyChanged("Rank");
        }
      }
    }

    public bool IsRequired
    {
      get { return Link.IsRequired; }
      set
      {
        if (Link.IsRequired != value)
        {
          Link.IsRequired = value;
          NotifyPropertyChanged("IsRequired");
        }
      }
    }

    public bool IsNoteTransfer
    {
      get { return Link.IsNoteTransfer; }
      set
      {
        if (Link.IsNoteTransfer != value)
        {
          Link.IsNoteTransfer = value;
          NotifyPropertyChanged("IsNoteTransfer");
        }
      }
    }
    #endregion Primitives

    #region MetaData
    public List<Tuple<int, string>> AvailableActors
    {
      get
      {
        // Both an empty id list and a missing MetaData produce an empty list, and that empty list
        // is cached.
        if (m_AvailableActors == null)
        {
          m_AvailableActors = new List<Tuple<int, string>>();
          var list = Link.FormItem.MetaData?.AvailableActorIds;
          if (list != null && list.Count > 0)
          {
            var actors = new IndexedActorCollection(Context);
            // Only the listed attributes are requested, and the In criterion limits the query to
            // the ids named in the metadata.
            actors.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.EntityType },
              new Criterion(IndexedDataEntity.Name, StandardAttributes.Id, list.ToArray(), Criterion.Operators.In));
            // Entries are sorted by actor name, so the list order does not follow the order of the
            // ids in the metadata.
            foreach (var actor in actors.Cast<IndexedActor>().OrderBy(x => x.Name))
            {
              m_AvailableActors.Add(new Tuple<int, string>(actor.Id, actor.Name));
            }
          }
        }
        return m_AvailableActors;
      }
    }

    public List<Tuple<int, string>> AvailableRoles
    {
      get
      {
        if (m_AvailableRoles == null)
        {
          m_AvailableRoles = new List<Tuple<int, string>>();
          var list = Link.FormItem.MetaData?.AvailableRoleIds;
          if (list != null && list.Count > 0)
          {
            var classifItems = new ClassificationItemCollection(Context);
            classifItems.Query(new Enum[] { StandardAttributes.Id, ClassificationItemAttributes.Description },
              new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, list.ToArray(), Criterion.Operators.In));
            // Roles are ordered by PathValue, and each tuple's label is the item's PathValue.
            foreach (var item in classifItems.OrderBy(x => x.PathValue))
            {
              m_AvailableRoles.Add(new Tuple<int, string>(item.Id, item.PathValue));
            }
          }
        }
        return m_AvailableRoles;
      }
    }

    /// <summary>
    /// used for actors, roles & classification item
    /// </summary>
    public List<FilterParams> FilterParams
    {
      // Without MetaData, a new empty list is returned on every read, so anything added to it is
      // lost.
      get { return Link.FormItem.MetaData != null ? Link.FormItem.MetaData.FilterParams : new List<FilterParams>(); }
    }

    /// <summary>
    /// used for actors, roles & classification item
    /// </summary>
    public bool AllowMultiSelection
    {
      get { return Link.FormItem.MetaData?.AllowMultiSelection ?? false; }
    }

    /// <summary>
    /// used for actors, roles & classification item
    /// </summary>
    public bool HideSelectedFilters
    {
      get { return Link.FormItem.MetaData?.HideSelectedFilters ?? false; }
    }

    public bool AllowTime
    {
      get { return Link.FormItem.MetaData?.AllowTime ?? false; }
    }

    /// <summary>
    /// used for actor, collection choice, single choice, choice
    /// </summary>
    public List<Tuple<string, string>> AvailableChoices
    {
      get
      {
        if (m_AvailableChoices == null)
        {
          // Building the choices is delegated to BTForm.GetAvailableChoices with the raw MetaData,
          // which may be null; the result is cached as returned.
          m_AvailableChoices = BTForm.GetAvailableChoices(Link.FormItem.MetaData, Context);
        }
        return m_AvailableChoices;
      }
    }

    /// <summary>
    /// used for collection choice, single choice
    /// </summary>
    public bool DisplayAsDropDown
    {
      get { return Link.FormItem.MetaData?.DisplayAsDropDown ?? false; }
    }

    /// <summary>
    /// used for classification item
    /// </summary>
    public int ClassificationDefId
    {
      // A value of 0 means no classification definition is set.
      get { return Link.FormItem.MetaData?.ClassificationDefId ?? 0; }
    }

    /// <summary>
    /// used for GED
    /// </summary>
    public int? JaltetroFolderId
    {
      get { return Link.FormItem.MetaData?.JaltetroFolderId; }
    }

    /// <summary>
    /// used for actor
    /// </summary>
    public ActorChoiceType ActorChoiceType
    {
      get { return Link.FormItem.MetaData?.ActorChoiceType ?? ActorChoiceType.Undefined; }
    }

    /// <summary>
    /// used for item collection & actor collection
    /// </summary>
    public bool Repeatable
    {
      get { return Link.FormItem.MetaData?.Repeatable ?? false; }
    }

    /// <summary>
    /// used for item collection & actor collection
    /// </summary>
    public bool FixedCount
    {
      get { return Link.FormItem.MetaData?.FixedCount ?? false; }
    }

    /// <summary>
    /// used for item collection & actor collection
    /// </summary>
    public int MaxCount
    {
      // A value of 0 is returned when MetaData is missing.
      get { return Link.FormItem.MetaData?.MaxCount ?? 0; }
    }

    /// <summary>
    /// used for button
    /// </summary>
    public string ButtonLabel
    {
      get
      {
        if (Link.FormItem.MetaData != null)
        {
          var labels = Link.FormItem.MetaData.ButtonLabel;
          var defaultCulture = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
          // Labels are keyed by two-letter language code. With a French UI culture, "fr" is used
          // if present; otherwise the first entry in the dictionary's enumeration order is used,
          // and an empty string is returned for a null or empty dictionary.
          return labels == null || !labels.Any() ? string.Empty : (labels.ContainsKey(defaultCulture) ? labels[defaultCulture] : labels.First().Value);
        }
        return string.Empty;
      }
    }

    public GuideCollectionModel Guides
    {
      get
      {
        if (m_Guides == null)
        {
          m_Guides = new GuideCollectionModel(Link.FormItem.Guides);
        }
        return m_Guides;
      }
    }

    public FormItemConditionCollection Conditions
    {
      get
      {
        if (m_Conditions == null)
        {
          m_Conditions = new FormItemConditionCollection(Context);
          // Conditions are loaded from storage by FormItemId on first read, not taken from the
          // link.
          m_Conditions.Load(new Criterion(BusinessEntity.FormItemCondition, FormItemConditionAttributes.FormItemId, Link.FormItemId));
        }
        return m_Conditions;
      }
    }

    public FormItemLinkCollectionModel Childrens
    {
      get
      {
        // Stays null when the link has no children or the children are not a
        // FormItemLinkCollection. Callers that dereference it, as IsValid and FillErrorMsg do,
        // check for null first.
        if (m_Childrens == null && Link.Children != null && Link.Children is FormItemLinkCollection)
        {
          m_Childrens = new FormItemLinkCollectionModel(Link.Children as FormItemLinkCollection);
        }
        return m_Childrens;
      }
    }

    #region Timetable
    /// <summary>
    /// used for timetable
    /// </summary>
    public int TimetableTemplateId
    {
      get { return Link.FormItem.MetaData?.TimetableTemplateId ?? 0; }
    }
    #endregion Timetable

    #endregion MetaData
    #endregion Properties

    #region Methods
    public override bool IsValid()
    {
      // The base result is kept, and invalid children can only turn it false, never true.
      var result = base.IsValid();
      // Reading Childrens here may create the child model on first use.
      if (Childrens != null && !Childrens.IsValid())
      {
        result = false;
      }
      return result;
    }

    protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
    {
      // Stays empty, so the children's message is built with no guide errors.
      var guidesErrorMsg = "";

      base.FillErrorMsg(errors, errorLevel);
      // The item's label value, or an empty string when there is no label, is passed to the
      // children's collection message.
      var childrenErrorMsg = Childrens?.GetCollectionErrorMsg(Label != null ? Label.Value : "", guidesErrorMsg, errorLevel);
      if (!string.IsNullOrEmpty(childrenErrorMsg))
      {
        var messages = childrenErrorMsg.Split('\n');
        // Every line after the first is indented by four spaces under this item. For example,
        // "A\nB" becomes "A\n    B", and it is added to errors as a single entry.
        childrenErrorMsg = string.Join("\n    ", messages);
        errors.Add(childrenErrorMsg);
      }
    }
    #endregion Method

    internal FormItemLink Link
    {
      // This is null when Data is not a FormItemLink.
      get { return Data as FormItemLink; }
    }
  }
}

/*
 * Migration step 1.38 of the data_je_contentieux schema, with 1.37 as its parent, adds an LLC
 * legal form and four corporate legal systems linked to it. Migrate first obtains the legal form
 * through CreateLLCLegalForm, then calls CreateCorpoLegalSystem once per legal-system name. It
 * logs and returns the first status that is not Success. Both helpers look up existing records by
 * their localizable name string before creating anything, so existing rows are reused rather than
 * duplicated.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.CorporateBusinessObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects;

#pragma warning disable CA1708 // identifiers differ by case alone
public sealed class Data_JEContentieux_Schema_1_38 : Schema
#pragma warning restore CA1708 // identifiers differ by case alone
{
  private Logger? m_logger;

  public Data_JEContentieux_Schema_1_38() : base("data_je_contentieux")
  {
    AddParent("Data_JEContentieux_Schema_1_37");
  }

  internal override DASchema GetDataAccessInstance(DbStorage? storage)
  {
    return new DAData_JEContentieux_Schema_1_38(storage);
  }

  #region Migrate

  protected override Status Migrate(DbStorage? storage, IJCProgress progress)
  {
    Context context = new Context() { Storage = storage };
    context.CurrentUserCode = "jcupdate";
    context.Mode = ContextMode.Migration;

    LocalizableStringManager localizableStringManager = Singleton<LocalizableStringManager>.Instance;

    Status result = Status.Success;

    // The legal form comes first because each legal system created below stores it as its
    // LegalFormRef.
    result = CreateLLCLegalForm(context, out LegalForm? legalForm);
    if (result != Status.Success)
    {
      Log.Error("Failed to create LLC Legal form");
      return result;
    }
    result = CreateCorpoLegalSystem(context, legalForm, "Nevada, N.R.S. §§ 86.011, et seq.");
    if (result != Status.Success)
    {
      Log.Error("Failed to create Nevada, N.R.S. §§ 86.011, et seq. Legal system");
      return result;
    }
    result = CreateCorpoLegalSystem(context, legalForm, "Georgia, O.C.G.A. §§ 14-11-100, et seq.");
    if (result != Status.Success)
    {
      Log.Error("Failed to create Georgia, O.C.G.A. §§ 14-11-100, et seq. Legal system");
      return result;
    }
    result = CreateCorpoLegalSystem(context, legalForm, "Puerto Rico, Article 19.12 of the General Law of Corporations of 1995, 14 P.R. Laws Ann. §2601 et seq.");
    if (result != Status.Success)
    {
      Log.Error("Failed to create Puerto Rico, Article 19.12 of the General Law of Corporations of 1995, 14 P.R. Laws Ann. §2601 et seq. Legal system");
      return result;
    }
    result = CreateCorpoLegalSystem(context, legalForm, "Delaware Limited Liability Company Act, 68 Del. Laws, c. 434, § 1.");
    if (result != Status.Success)
    {
      Log.Error("Failed to create Delaware Limited Liability Company Act, 68 Del. Laws, c. 434, § 1. Legal system");
      return result;
    }

    return result;
  }

  /// <summary>
  /// Finds or creates the LLC legal form and assigns it to legalForm on every path; the result
  /// stays Success when nothing needed saving.
  /// </summary>
  private Status CreateLLCLegalForm(Context context, out LegalForm? legalForm)
  {
    Status result = Status.Success;
    LocalizableStringManager localizableStringManager = Singleton<LocalizableStringManager>.Instance;

    // The item with SystemId 7, searched through the whole TitlesAndFunctions tree, becomes the
    // title attached to a newly created form.
    ClassificationItem? function = BTClassification.GetClassificationDef(context, Classes.ClassificationSystemIds.TitlesAndFunctions).Items.GetRecursiveList().FirstOrDefault(x => x.SystemId == 7);

    LocalizableString? name = localizableStringManager.GetLocalizableString("corpo_legal_form", "LLC", context);
    if (name == null)
    {
      // This string is created only when no LLC string exists yet; it carries French, English and
      // sys labels.
      name = localizableStringManager.CreateLocalisableString(
        "corpo_legal_form",
        new Dictionary<string, string>() { { "fr", "Société à responsabilité limitée (LLC)" }, { "en", "Limited Liability Company (LLC)" }, { "sys", "LLC" } },
        context,
        true,
        9,
        0);
    }

    var legalFormsCollection = new LegalFormCollection(context);
    // An existing legal form is recognised by its NameId matching this string's Id.
    legalFormsCollection.Load(new Criterion(CorporateEntities.LegalForm, LegalFormAttributes.NameId, name.Id));
    legalForm = legalFormsCollection.FirstOrDefault();
    if (legalForm == null)
    {
      legalFormsCollection = new LegalFormCollection(context);
      // When no LLC form exists yet, the first form by ascending Id is loaded as a template, and
      // the new form starts from that template's linked titles and share operations.
      legalFormsCollection.SortDescriptor.Add(CorporateEntities.LegalForm, StandardAttributes.Id, SortOrder.Ascending);
      legalFormsCollection.Load(0, 1);

      var comparable = legalFormsCollection.FirstOrDefault();
      legalForm = new LegalForm(context);
      legalForm.Name = name;
      if (comparable != null)
      {
        legalForm.LinkedTitles = comparable.LinkedTitles;
        legalForm.LinkedShareOperations = comparable.LinkedShareOperations;
      }
      // This covers both a missing template and a template without titles, so the Add below has a
      // list to append to.
      if (legalForm.LinkedTitles == null)
      {
        legalForm.LinkedTitles = new LegalFormTitles();
      }
      // The new form gets one added title for the function found above, allowed to hold a
      // function, take share transactions and be a moral actor.
      legalForm.LinkedTitles.Titles.Add(
        new LegalFormTitle()
        {
          TitleId = function.Id,
          CanHaveFunction = true,
          CanHaveShareTransaction = true,
          CanBeAMoralActor = true
        });

      result = legalForm.Save();
    }
    else
    {
      // If the existing form's name string is not a system string, that string is removed from the
      // corpo_legal_form list and replaced by a newly created one with the same labels, and the
      // form is saved with the new string.
      if (!name.IsSystem)
      {
        var strings = localizableStringManager.GetStringList("corpo_legal_form", context);
        strings.Remove(name);
        strings.Save();
        name = localizableStringManager.CreateLocalisableString(
          "corpo_legal_form",
        new Dictionary<string, string>() { { "fr", "Société à responsabilité limitée (LLC)" }, { "en", "Limited Liability Company (LLC)" }, { "sys", "LLC" } },
          context,
          true,
          9,
          0);
        legalForm.Name = name;
        result = legalForm.Save();
      }
    }

    return result;
  }

  /// <summary>
  /// Ensures a legal system with this name exists; the same text serves as the French, English and
  /// sys label.
  /// </summary>
  private Status CreateCorpoLegalSystem(Context context, LegalForm? legalForm, string name)
  {
    LocalizableStringManager localizableStringManager = Singleton<LocalizableStringManager>.Instance;

    Status result = Status.Success;
    LocalizableString? nameLoaclizablestring = localizableStringManager.GetLocalizableString("corpo_legal_system", name, context);
    if (nameLoaclizablestring == null)
    {
      nameLoaclizablestring = localizableStringManager.CreateLocalisableString("corpo_legal_system"
        , new Dictionary<string, string>() { { "fr", name }, { "en", name }, { "sys", name } }
        , context);
    }

    var legalSystemCollection = new CorpoLegalSystemCollection(context);
    // A system is created only when none points to this name string, so an existing system keeps
    // its fields, including its legal form.
    legalSystemCollection.Load(new Criterion(CorporateEntities.CorpoLegalSystem, CorpoLegalSystemAttributes.NameId, nameLoaclizablestring.Id));
    var itemFound = legalSystemCollection.FirstOrDefault();
    if (itemFound == null)
    {
      itemFound = new CorpoLegalSystem(context);
      itemFound.Name = nameLoaclizablestring;
      itemFound.IsCurrent = true;
      itemFound.LegalFormRef = legalForm;
      // Metadata is created when absent so the assignments below have a target.
      if (itemFound.Metadata == null)
      {
        itemFound.Metadata = new LegalSystemMetadata();
      }
      itemFound.Metadata.ReportSystemIds = new List<int>() { 501,
        502,
        503,
        504
      };
      // Both country codes go into one semicolon-terminated string.
      itemFound.Metadata.CountryIsoCode = "CA;US;";
      result = itemFound.Save();
    }

    return result;
  }
  #endregion

  private Logger Log
  {
    get
    {
      // The logger is created on first access and then cached in m_logger.
      if (m_logger == null)
      {
        m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_38");
      }
      return m_logger;
    }
  }
}

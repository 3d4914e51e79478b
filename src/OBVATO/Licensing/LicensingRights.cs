/*
 * Holds feature codes and static checks that callers use to ask whether a licensed feature may be
 * used. Plain checks are passed to LicensingModule. IsTemplateAllowed adds a fallback that accepts
 * a template whose licence code equals the registered client number. CanModify needs both the
 * modification licence and write access from PermissionManager.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;

namespace OBVATO.Licensing
{
  public static class LicensingRights
  {
    /// <summary>
    /// These codes are passed to IsAllowed and AllowedCount, so changing a value changes which
    /// entitlement is checked.
    /// </summary>
    public const string c_AllowModification = "JEMOD";       // 3.3 R1
    public const string c_AllowService = "JECS";              // 3.3 R1
    public const string c_ModuleForfait = "FORF";             // 3.3 R1
    public const string c_ModuleMinute = "MINBKMAT";          // 3.3 R1
    public const string c_ModuleFPCE = "FPCE";                // 3.3 R1
    public const string c_ModuleMinuteInc = "SYRANOR";           // 3.3 R1
    public const string c_VMBCount = "PVMB";                  // 3.3 R1
    public const string c_GEDMapping = "GDMP";                // 3.3 R1
    public const string c_ModulePhone = "PHON";               // 3.3 R1
    public const string c_MultiBureau = "JEMBU";              // 3.3 R1
    public const string c_DossierDev = "DEVMAT";              // 3.3 R1 (DEV)
    public const string c_GoogleCalendar = "GOOCAL";          // 3D Expert - 3.2 R2
    public const string c_CanRecoverFiles = "RECGED";         // 3.3 R1
    public const string c_CanSignDocuments = "SIGNDOC";       // 3.3 R1
    public const string c_JurisMandat = "MANDATMAT";          // 3.3 R1
    public const string c_GEDMaxSize = "GEDMAXSIZE";          // 3.3 R1
    public const string c_GEDMaxSizeShare = "GEDMAXSIZESHARE";// 3.3 R1
    public const string c_CanSignNotarialAct = "SIGNNOTARIALACT"; //3.3R2
    public const string c_ICalendarSync = "SYNC_ICAL";        // 3.3 R1


    /// <summary>
    /// Can this feature be used today?
    /// </summary>
    /// <param name="code">Feature code</param>
    /// <returns>Result of the evaluation</returns>
    public static LicensingResult IsAllowed(string code, bool displayWarning = false, Context context = null)
    {
      return LicensingModule.IsAllowed(code, displayWarning, context);
    }

    /// <summary>
    /// Obtenir le nombre autorisé de la licence sélectionnée.
    /// </summary>
    /// <param name="code">Code de licence</param>
    /// <returns>Nombres de licences</returns>
    public static int AllowedCount(string code, bool CS, Context context = null)
    {
      return LicensingModule.AllowedCount(code, CS, context);
    }

    /// <summary>
    /// A null or empty template licence always passes. If the module check fails, its errors are
    /// copied in, and the template is still accepted when the module's RegClientNo equals the
    /// licence code, for example templateLicense "12345" with RegClientNo "12345". The
    /// unauthorised-template error is added only if the final result is a failure.
    /// </summary>
    public static LicensingResult IsTemplateAllowed(string templateLicense, bool displayWarning, Context context)
    {
      LicensingResult result = new LicensingResult();
       
      // Pas de licence, on laisse passer
      if (string.IsNullOrEmpty(templateLicense))
      {
        result.Successful = true;
        return result;
      }

      LicensingResult res = LicensingModule.IsAllowed(templateLicense, displayWarning, context);
      result.Successful = res.Successful;
      
      if( res.Successful == false )
      {
        result.AddErrors(res);

        // Regarder si on a un template associé au client
        LicensingModule module = LicensingModule.GetLicensingModule(context ?? Singleton<Contexts>.Instance.CurrentContext);
        if( module != null )
        {
          result.Successful = module.RegClientNo.Equals(templateLicense);
        }
      }

      if ( result.Successful == false )
      {
        result.AddError(LicensingStrings.Txt_UnauthorisedTemplate, LicensingStrings.Txt_UnauthorisedTemplateCpt);
      }
      return result;
    }

    public static bool CanModify(int featureId, Context context)
    {
      // The licence check runs first, so the permission lookup is skipped entirely when
      // modification is not licensed.
      LicensingResult result = LicensingModule.IsAllowed(c_AllowModification, false, context);
      if (result.Successful)
      {
        // Vérrou local
        return Singleton<PermissionManager>.Instance.HasAccess(featureId, (int)OBVATO.Core.e_Access.Write, context);
      }
      else
        return false;
    }
  }
}

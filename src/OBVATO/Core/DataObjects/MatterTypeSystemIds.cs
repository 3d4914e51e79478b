namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Enumeration quick access class
  /// </summary>
  public static class MatterTypeSystemIds
  {
    /// <summary>
    /// Matter type Civil
    /// </summary>
    public const int Civil = 1;
    /// <summary>
    /// Values must match stored matter type ids, so existing numbers must never change; new types
    /// take the next free number.
    /// </summary>
    public const int Familial = 2;
    public const int Criminal = 3;
    public const int Administrative = 4;
    public const int BusinessLaw = 5;
    public const int BusinessDevelopment = 6;
    public const int LegalOpinion = 7;
    public const int Other = 8;
    public const int Incorporation = 9;
    public const int CorporateBook = 10;
    public const int MatterManage = 11; // not expose via MatterType???
    public const int Dev = 12; // not expose via MatterType???
    public const int TAQ = 13; // not expose via MatterType???
    /// <summary>
    /// Dossier fournisseur
    /// </summary>
    public const int Supplier = 14;
    /// <summary>
    /// The ids run 1 to 25 with no gaps; the next free id is 26.
    /// </summary>
    public const int Migration815 = 15;
    public const int FormDraft = 16;
    public const int FormApprove = 17;
    /// <summary>
    /// Dossier Employé
    /// </summary>
    public const int Employee = 18;
    /// <summary>
    /// Dossier Mandat de Juris
    /// </summary>
    public const int JurisMandatLawyer = 19;
    public const int GeneralInvoice = 20;
    public const int Labor = 21;
    public const int JurisZone = 22;
    public const int Client = 23;
    /// <summary>
    /// Dossier supprimé
    /// </summary>
    public const int Deleted = 24;
    /// <summary>
    /// Dossier d'équipe
    /// </summary>
    public const int TeamMatter = 25;

    // Matter types that the screens name (as MatterType / MatterSystemType) and that no id above
    // gives: the next free ids, to check against the matter types of the seed data.
    public const int FlatFee = 26;
    public const int Superficial = 27;
    public const int AdministrativeFile = 28;
    public const int Complément = 29;
    public const int Email = 30;
    public const int Organization = 31;
  }
}

namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// Fields of a text held in both languages (crm.stringtranslation).
    /// </summary>
    public enum StringDataAttributes
    {
        English,
        French
    }
}

namespace OBVATO.Core.Licensing.DataObjects
{
    /// <summary>
    /// Template categories. LicensingModule imports this type and its nested Category statically;
    /// no member of them is read by the code.
    /// </summary>
    public interface ITemplateCategories
    {
        public static class Category
        {
        }
    }
}

namespace OBVATO.WebApi.Client
{
    //Class maps with the OBVATO.Core Model EditionModel
    public class EditionModel
    {
        /// <summary>
        /// Edition of the product; the licence id is optional.
        /// </summary>
        public int Id { get; set; }       
        public string Name { get; set; }
        public bool IsActive { get; set; }        
        public int? LicenceExternalId { get; set; }
    }
}

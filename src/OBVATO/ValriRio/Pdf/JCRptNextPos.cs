namespace OBVATO.ValriRio.Pdf
{
    /// <summary>
    /// An offset in inches by which a copied cell is moved (none by default).
    /// </summary>
    public class JCRptNextPos
    {
        public double X { get; set; }

        public double Y { get; set; }
    }
}

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// The virtual types (JaltetroDoc.VirtualType, by name) of the documents published through a
    /// public link: on the web (BTJaltetro.c_Web), shared on the web (BTJaltetro.c_VirtualWeb) and
    /// in a virtual data room.
    /// </summary>
    public enum JaltetroPublicLinkTypes
    {
        WEB,
        WEBSHARED,
        VDR
    }
}

/*
 * Pairs an infobureau Id with its Identifiant string.
 */
namespace AlvoBex.Client
{
    public class InfobureauViewModel
    {
        public int Id { get; set; }

        public string Identifiant { get; set; }
    }

}

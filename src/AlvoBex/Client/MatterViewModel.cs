/*
 * Minimal matter with id, number text and description, filled by ATMatter.GetMatter.
 */
namespace AlvoBex.Client
{
    public class MatterViewModel
    {
        public MatterViewModel()
        {
        }

        public int Id { get; set; }

        public string Number { get; set; }

        public string Description { get; set; }


    }
}

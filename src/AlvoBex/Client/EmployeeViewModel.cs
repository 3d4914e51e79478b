/*
 * Flat record for one employee: its own Id, the linked actor's Id and name, the infobureau Id and
 * the employee number.
 */
namespace AlvoBex.Client
{
    public class EmployeeViewModel
    {
        public int Id { get; set; }

        public string ActorName { get; set; }

        public int InfobureauId { get; set; }

        public int ActorId { get; set; }

        public string EmployeeNumber { get; set; }
    }
}

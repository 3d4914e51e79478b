namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The SystemId of the IdNumberDescriptor of each number an employee can hold (compared with
    /// IdNumberDescriptor.SystemId), like PhysicalActorIdNumbersSystemIds. No code gives the
    /// values: they start at 0 in the order the document fields read them. The values are
    /// stored: a number keeps its value.
    /// </summary>
    public static class EmployeeIdNumbersSystemIds
    {
        /// <summary>Member number at the professional order.</summary>
        public const int MemberNumber = 0;
        /// <summary>Employee number in the firm (the data import finds employees by it).</summary>
        public const int EmployeeNumber = 1;
        /// <summary>Permanent code of practice.</summary>
        public const int CodeOfPratice = 2;
        /// <summary>Notary code (the signing service finds the notary's certificate by it).</summary>
        public const int NotaryCode = 3;
    }
}

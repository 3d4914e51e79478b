namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The SystemId of the IdNumberDescriptor of each number a physical actor can hold (compared
    /// with IdNumberDescriptor.SystemId). The values are stored: a number keeps its value.
    /// BTFormData also finds them by field name (public const int).
    /// </summary>
    public static class PhysicalActorIdNumbersSystemIds
    {
        /// <summary>Social insurance number.</summary>
        public const int SocialInsuranceNumber = 0;
        /// <summary>Number of the person at the court registry (PIJ).</summary>
        public const int PIJNumber = 1;
    }
}

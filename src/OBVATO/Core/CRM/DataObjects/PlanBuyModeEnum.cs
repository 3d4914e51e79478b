namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// How a plan is paid: bought (licences paid once, services by term), rented by the month,
    /// a renewal with nothing to buy (Neutral) or a change to the plan in force.
    /// </summary>
    public enum PlanBuyModeEnum
    {
        Buy = 0,
        Rent = 1,
        Neutral = 2,
        ChangeCurrentPlan = 3,

        // The other names that callers give these modes.
        Purchase = Buy,
        Lease = Rent
    }
}

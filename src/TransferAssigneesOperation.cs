/*
 * Carries the assignee ids for a transfer: id pairs to transfer plus id arrays for removal and for
 * activity assignment.
 */
using System;
using System.Collections.Generic;

public class TransferAssigneesOperation
{
    public List<Tuple<int, int>> AssigneesToTransfer { get; set; }
    public int[] AssigneesToRemove { get; set; }
    public int[] AssigneeToNoRecipientActivity { get; set; }
    public int[] NewAssigneeToAllActivities { get; set; }
}

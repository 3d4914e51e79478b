/*
 * Builds, for each actor, a timeline of which of its addresses is primary over time.
 * AddressRegisters merges each actor's date ranges and hands them to an AddressRegister, whose
 * private AddressGenerator keeps the actor's addresses that touch those ranges and walks forward
 * in time. FindStartFrom picks where a span begins, and FindEndingFrom finds where it stops: at an
 * address end, or where an address with a smaller Rank begins. The walk then restarts from that
 * point. DateCompareAddress answers the questions for each address, and the limit classes order
 * dates, treating a null begin as earliest and a null end as latest.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{

    public class AddressRegisters
    {
        private IList<AddressRegister> registers;

        /// <summary>
        /// One register per tuple, in input order. The tuple's date ranges are merged before use,
        /// and an actor listed twice gets two registers.
        /// </summary>
        public AddressRegisters(List<Tuple<Actor, List<DateRange>>> actorsDateRangeRelevance)
        {
            registers = new List<AddressRegister>();
            foreach (var tuple in actorsDateRangeRelevance)
            {
                registers.Add(new AddressRegister(tuple.Item1, DateRange.Merge(tuple.Item2).ToArray()));
            }
        }

        public IList<AddressRegister> Registers { get { return registers; } }
    }

    public class AddressRegister
    {
        private Actor actor;
        private IList<PrimaryAddressForTimespan> primaryAddressesForTimespan;

        public AddressRegister(Actor actor, DateRange[] dateRanges)
        {
            this.actor = actor;
            // The whole timeline is computed here, once, when the register is built.
            AddressGenerator generator = new AddressGenerator(actor, dateRanges);
            primaryAddressesForTimespan = generator.GeneratedAddresses;
        }

        public Actor Actor { get { return actor; } }
        public IList<PrimaryAddressForTimespan> PrimaryAddressesForTimespan { get { return primaryAddressesForTimespan; } }

        private class AddressGenerator
        {
            private Actor actor;
            private List<DateCompareAddress> dateCompareAddresses;
            private IList<PrimaryAddressForTimespan> generatedAddresses;

            public AddressGenerator(Actor actor, DateRange[] dateRanges)
            {
                this.actor = actor;
                generatedAddresses = new List<PrimaryAddressForTimespan>();
                dateCompareAddresses = new List<DateCompareAddress>();

                Address[] possibleAddresses = null;
                // Physical actors only consider addresses whose type is Domicile or Residence, and
                // an address with no type is dropped. Other actors consider every address. Either
                // way an address must touch at least one of the merged date ranges.
                if (actor is PhysicalActor)
                {
                    possibleAddresses = actor.Addresses.Where(x =>
                    {
                        if (x.Type != null)
                        {
                            if ((x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile) || (x.Type.SystemId == PhysicalActorAddressSystemIds.Residence))
                            {
                                return dateRanges.Any(y => y.IsTouching(new Utilities.Helpers.DateRange(x.Start, x.End), false, true));
                            }
                        }
                        return false;
                    }).ToArray();
                }
                else
                {
                    possibleAddresses = actor.Addresses.Where(x =>
                    {
                        return dateRanges.Any(y => y.IsTouching(new Utilities.Helpers.DateRange(x.Start, x.End), false, true));
                    }).ToArray();
                }

                // With no candidates nothing is generated, and GeneratedAddresses
                // stays empty.
                if (possibleAddresses.Length >= 1)
                {
                    foreach (Address address in possibleAddresses)
                    {
                        dateCompareAddresses.Add(new DateCompareAddress(address));
                    }

                    // A null date asks every candidate for its own start, so the walk begins at
                    // the earliest start. Worked example: B (rank 2) from Jan 1 with no End and A
                    // (rank 1) from Mar 1 to Jun 1 give B Jan 1–Mar 1, then A Mar 1–Jun 1 (A's
                    // smaller rank takes over at its start), then B from Jun 1 on. The walk stops
                    // on B's null End.
                    PrimaryAddressForTimespanBegin paft = FindStartFrom(null);
                    while (paft != null)
                    {
                        PrimaryAddressForTimespanEnd end = FindEndingFrom(paft);
                        if (end != null)
                        {
                            generatedAddresses.Add(new PrimaryAddressForTimespan(paft.Address, paft.Date, end.Date));
                            // An address end with a date restarts the search from that date. An
                            // address end with no date closes the timeline. A takeover starts the
                            // next span with the new address at the same date, so those spans
                            // follow each other without a gap.
                            if (end.IsEnd)
                            {
                                if (end.Date != null)
                                {
                                    paft = FindStartFrom(end.Date);
                                }
                                else
                                {
                                    paft = null;
                                }
                            }
                            else
                            {
                                paft = new PrimaryAddressForTimespanBegin(end.Address, end.Date);
                            }
                        }
                        else
                        {
                            paft = null;
                        }
                    }
                }
            }

            public IList<PrimaryAddressForTimespan> GeneratedAddresses { get { return generatedAddresses; } }

            /// <summary>
            /// Asks each candidate where it could begin at or after the given date and keeps the
            /// earliest. On the same date the smaller Rank wins, and on equal rank the first
            /// candidate in list order stays. Candidates that ended by that date return null and
            /// are skipped.
            /// </summary>
            private PrimaryAddressForTimespanBegin FindStartFrom(DateTime? date)
            {
                PrimaryAddressForTimespanBegin result = null;
                foreach (DateCompareAddress dca in dateCompareAddresses)
                {
                    PrimaryAddressForTimespanBegin temp;
                    if ((temp = dca.StartDateFrom(date)) != null)
                    {
                        if (result == null)
                        {
                            result = temp;
                        }
                        else
                        {
                            result.SetIfPrioritary(temp);
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Only candidates whose Rank is no greater than the current address's are considered,
            /// so an address with a larger rank never interrupts the span. A candidate of different
            /// rank that begins inside the span proposes a takeover (IsEnd false). A candidate that
            /// offers no begin proposes its End instead (IsEnd true), and for the current address
            /// that is its own End. The earliest proposal wins, and on equal dates the candidate
            /// examined later replaces the earlier one.
            /// </summary>
            private PrimaryAddressForTimespanEnd FindEndingFrom(PrimaryAddressForTimespanBegin begin)
            {
                PrimaryAddressForTimespanEnd result = null;
                PrimaryAddressForTimespanLimit temp = null;
                foreach (DateCompareAddress dca in dateCompareAddresses)
                {
                    if (dca.Rank <= begin.Address.Rank)
                    {
                        PrimaryAddressForTimespanBegin potentialEnd = dca.BeginDateFrom(begin);
                        temp = potentialEnd;

                        if (potentialEnd != null)
                        {
                            // A different address of equal rank that begins inside the span
                            // proposes nothing here, and because it returned a begin, its end is
                            // not checked either.
                            if (temp.Address.Rank != begin.Address.Rank)
                            {
                                if (result == null)
                                {
                                    result = new PrimaryAddressForTimespanEnd((Address)temp.Address, temp.Date, false);
                                }
                                else if (result.IsParamBefore(temp))
                                {
                                    result = new PrimaryAddressForTimespanEnd((Address)temp.Address, temp.Date, false);
                                }
                                else if (result.IsParamAfter(temp))
                                {
                                }
                                else
                                {
                                    result = new PrimaryAddressForTimespanEnd((Address)temp.Address, temp.Date, false);
                                }
                            }
                        }
                        else
                        {
                            PrimaryAddressForTimespanEnd potentialEnd2 = dca.EndDateFrom(begin);
                            temp = potentialEnd2;
                            if (potentialEnd2 != null)
                            {
                                if (result == null)
                                {
                                    result = new PrimaryAddressForTimespanEnd(temp.Address, temp.Date, true);
                                }
                                else if (result.IsParamBefore(temp))
                                {
                                    result = new PrimaryAddressForTimespanEnd(temp.Address, temp.Date, true);
                                }
                                else if (result.IsParamAfter(temp))
                                {
                                }
                                else
                                {
                                    result = new PrimaryAddressForTimespanEnd(temp.Address, temp.Date, true);
                                }
                            }
                        }
                    }
                }
                return result;
            }

            private class DateCompareAddress
            {
                private Address address;

                public DateCompareAddress(Address address)
                {
                    this.address = address;
                }

                public int Rank { get { return address.Rank; } }
                public int Id { get { return address.Id; } }

                /// <summary>
                /// Null Start and End are widened to MinValue and MaxValue only for the range test,
                /// and the returned begin keeps the raw Start, which can be null. With a date
                /// inside [start, end) the address begins at that date, and before its start it
                /// begins at its start. On or after its end it returns null.
                /// </summary>
                public PrimaryAddressForTimespanBegin StartDateFrom(DateTime? date)
                {
                    DateTime? start = address.Start;
                    DateTime? end = address.End;
                    if (address.Start == null)
                    {
                        start = DateTime.MinValue;
                    }
                    if (address.End == null)
                    {
                        end = DateTime.MaxValue;
                    }
                    if (date == null)
                    {
                        return new PrimaryAddressForTimespanBegin(address, address.Start);
                    }
                    else if (date < start)
                    {
                        return new PrimaryAddressForTimespanBegin(address, address.Start);
                    }
                    else if (start <= date && date < end)
                    {
                        return new PrimaryAddressForTimespanBegin(address, date);
                    }
                    return null;
                }

                /// <summary>
                /// Returns null for the current address itself. Another address yields its own
                /// start when it starts at or after the span's begin. It yields the begin date
                /// itself when it started earlier but has an End after that date. For example, with
                /// a begin at Mar 1, an address from Apr 1 gives Apr 1, one from Jan 1 to Jun 1
                /// gives Mar 1, and one from Jan 1 to Feb 1 gives null.
                /// </summary>
                public PrimaryAddressForTimespanBegin BeginDateFrom(PrimaryAddressForTimespanBegin begin)
                {
                    PrimaryAddressForTimespanBegin result = null;
                    if (begin.Address.Id != this.address.Id)
                    {
                        PrimaryAddressForTimespanBegin first = new PrimaryAddressForTimespanBegin(this.address, address.Start);
                        if (first.IsParamBefore(begin))
                        {
                            result = first;
                        }
                        else if (first.IsParamAfter(begin))
                        {
                            PrimaryAddressForTimespanBegin last = new PrimaryAddressForTimespanBegin(this.address, address.End);
                            if (last.IsParamBefore(begin))
                            {
                                result = new PrimaryAddressForTimespanBegin(this.address, begin.Date);
                            }
                        }
                        else
                        {
                            result = first;
                        }
                    }
                    return result;
                }

                /// <summary>
                /// Proposes an address's End as a closing point, always for the current address and
                /// for another address only when it did not start after the span's begin. A null
                /// End here ranks after every date in the comparisons.
                /// </summary>
                public PrimaryAddressForTimespanEnd EndDateFrom(PrimaryAddressForTimespanBegin begin)
                {
                    PrimaryAddressForTimespanEnd result = null;
                    if (begin.Address.Id != this.address.Id)
                    {
                        PrimaryAddressForTimespanBegin first = new PrimaryAddressForTimespanBegin(this.address, address.Start);
                        if (!first.IsParamAfter(begin))
                        {
                            result = new PrimaryAddressForTimespanEnd(address, address.End, true);
                        }
                    }
                    else
                    {
                        result = new PrimaryAddressForTimespanEnd(address, address.End, true);
                    }
                    return result;
                }
            }

            private abstract class PrimaryAddressForTimespanLimit
            {
                protected DateTime? date;
                protected Address address;

                public PrimaryAddressForTimespanLimit(Address address, DateTime? date)
                {
                    this.date = date;
                    this.address = address;
                }

                /// <summary>
                /// True when the other limit comes strictly later. Nulls are ranked by role: a null
                /// begin counts as -1, before every date; a null end as +1, after every date; a set
                /// date as 0. So two null begins are equal.
                /// </summary>
                public bool IsParamAfter(PrimaryAddressForTimespanLimit externalObject)
                {
                    bool isAfterAddress = false;
                    if (date == null || externalObject.date == null)
                    {
                        int date1 = (date == null) ? ((IsEnd) ? (1) : (-1)) : (0);
                        int date2 = (externalObject.date == null) ? ((externalObject.IsEnd) ? (1) : (-1)) : (0);
                        if (date2 > date1)
                        {
                            isAfterAddress = true;
                        }
                    }
                    else if (externalObject.date > date)
                    {
                        isAfterAddress = true;
                    }
                    return isAfterAddress;
                }

                /// <summary>
                /// Mirror of IsParamAfter with the same null ranking, true only when the other
                /// limit comes strictly earlier. When neither method returns true, the two limits
                /// count as equal, which callers use for tie-breaking.
                /// </summary>
                public bool IsParamBefore(PrimaryAddressForTimespanLimit externalObject)
                {
                    bool isBeforeAddress = false;
                    if (date == null || externalObject.date == null)
                    {
                        int date1 = (date == null) ? ((IsEnd) ? (1) : (-1)) : (0);
                        int date2 = (externalObject.date == null) ? ((externalObject.IsEnd) ? (1) : (-1)) : (0);
                        if (date2 < date1)
                        {
                            isBeforeAddress = true;
                        }
                    }
                    else if (externalObject.date < date)
                    {
                        isBeforeAddress = true;
                    }
                    return isBeforeAddress;
                }

                public abstract bool IsEnd { get; }
                public DateTime? Date { get { return date; } }
                public Address Address { get { return address; } }
            }

            private class PrimaryAddressForTimespanBegin : PrimaryAddressForTimespanLimit
            {
                public PrimaryAddressForTimespanBegin(Address address, DateTime? date) : base(address, date)
                {
                }

                public override bool IsEnd { get { return false; } }

                /// <summary>
                /// Changes this begin in place: an earlier candidate replaces it, a later one is
                /// ignored, and at the same point the candidate with the smaller Rank wins.
                /// </summary>
                public void SetIfPrioritary(PrimaryAddressForTimespanBegin externalObject)
                {
                    if (IsParamBefore(externalObject))
                    {
                        date = externalObject.date;
                        address = externalObject.address;
                    }
                    else if (IsParamAfter(externalObject))
                    {
                    }
                    else
                    {
                        if (externalObject.address.Rank < address.Rank)
                        {
                            date = externalObject.date;
                            address = externalObject.address;
                        }
                    }
                }
            }

            private class PrimaryAddressForTimespanEnd : PrimaryAddressForTimespanLimit
            {
                /// <summary>
                /// False when another address takes over at this point, true when an address's End
                /// closes the span.
                /// </summary>
                private Boolean isEnd;

                public PrimaryAddressForTimespanEnd(Address address, DateTime? date, Boolean isEnd) : base(address, date)
                {
                    this.isEnd = isEnd;
                }

                public override bool IsEnd
                {
                    get
                    {
                        return isEnd;
                    }
                }
            }
        }

        /// <summary>
        /// One span of the result: the address that is primary from BeginDate to EndDate. Both
        /// dates come from an address's Start or End or from the point where the previous span
        /// stopped, so either can be null.
        /// </summary>
        public class PrimaryAddressForTimespan
        {
            private Address address;
            private DateTime? beginDate;
            private DateTime? endDate;

            public PrimaryAddressForTimespan(Address address, DateTime? beginDate, DateTime? endDate)
            {
                this.address = address;
                this.beginDate = beginDate;
                this.endDate = endDate;
            }

            public Address Address { get { return address;  } }
            public DateTime? BeginDate { get { return beginDate; } }
            public DateTime? EndDate { get { return endDate; } }
        }
    }
}

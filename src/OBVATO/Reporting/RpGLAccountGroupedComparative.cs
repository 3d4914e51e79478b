namespace OBVATO.Reporting
{
    /// <summary>
    /// An account of the comparative earning statement: its balance over the period (Debit,
    /// Credit) and over the period compared with (PrevDebit, PrevCredit).
    /// </summary>
    public class RpGLAccountGroupedComparative : RpGLAccountGrouped
    {
        /// <summary>
        /// The account of one of the two statements: its balance is the current one when
        /// isCurrent, else the compared one (the current one is then nothing).
        /// </summary>
        public RpGLAccountGroupedComparative(RpGLAccountGrouped item, bool isCurrent)
        {
            if (item == null)
                return;

            Id = item.Id;
            Number = item.Number;
            Name = item.Name;
            CategoryId = item.CategoryId;
            Category = item.Category;
            IsInactive = item.IsInactive;
            MaskIfBalanceIsZero = item.MaskIfBalanceIsZero;
            NormalBalanceIsDebit = item.NormalBalanceIsDebit;
            GroupId = item.GroupId;
            GroupName = item.GroupName;
            GroupFlat = item.GroupFlat;
            SortKey = item.SortKey;

            if (isCurrent)
            {
                Debit = item.Debit;
                Credit = item.Credit;
            }
            else
            {
                PrevDebit = item.Debit;
                PrevCredit = item.Credit;
            }
        }

        public decimal PrevDebit { get; set; }
        public decimal PrevCredit { get; set; }

        public decimal PrevNormalized
        {
            get { return NormalBalanceIsDebit ? PrevDebit - PrevCredit : PrevCredit - PrevDebit; }
        }
    }
}

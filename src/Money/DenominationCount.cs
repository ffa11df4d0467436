/*
 * Pairs a denomination with a piece count; TotalValue is in cents, so three 50-cent coins give
 * 150.
 */
using System;

namespace Money
{
    [Serializable]
    public class DenominationCount
    {
        public MoneyDenomination denomination;
        public int count;

        public int TotalValue => denomination.ValueInCents * count;

        public DenominationCount(MoneyDenomination denomination, int count)
        {
            this.denomination = denomination;
            this.count = count;
        }
    }
}

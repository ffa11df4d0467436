/*
 * Bundles a money breakdown with where it is shown: the wallet or the drop zone.
 */
using AldaRio.General;

namespace Money
{
    public class ShowMoneyInfo
    {
        public Position Position;
        public MoneyBreakdown MoneyBreakdown;

        public ShowMoneyInfo(Position position, MoneyBreakdown moneyBreakdown)
        {
            Position = position;
            MoneyBreakdown = moneyBreakdown;
        }
    }
}

/*
 * Holds the current player's state in static fields for the whole game. AddSpenting adds a cost to
 * the month's optional or obligatory total and to the lifetime euro total. LoadSave replaces
 * money, stats and achievement names from a save. It rebuilds the money through MoneyManager, so a
 * MoneyManager must be in the scene.
 */
using System.Collections.Generic;
using Money;

/// <summary>
/// The player being played: identifier, money, statistics, this month's spending and earned
/// achievements.
/// </summary>
public static class Player
{
    public static string ID;

    public static Statistics.Stats Stats = new Statistics.Stats();

    public static MonthEconomics LastMonthEconomics = new MonthEconomics();

    public static List<string> AchievementNames = new List<string>();

    private static MoneyBreakdown moneyBreakdown = new MoneyBreakdown(0);

    public static MoneyBreakdown GetMoneyBreakdown()
    {
        return moneyBreakdown;
    }

    public static void ChangeMoneyBreakdown(MoneyBreakdown breakdown)
    {
        moneyBreakdown = breakdown;
    }

    public static void AddSpenting(int costInCents, bool isOptional)
    {
        if (isOptional)
        {
            LastMonthEconomics.OptionalSpendingInCents += costInCents;
        }
        else
        {
            LastMonthEconomics.ObligatorySpendingInCents += costInCents;
        }
        // A cost of 1250 cents adds 12.5 to the euro total.
        Stats.TotalSpendingsInEuro += costInCents / 100f;
    }

    public static void LoadSave(Save save)
    {
        moneyBreakdown = MoneyManager.Instance.FromJson(save.SerializableMoneyBreakdown);
        Stats = save.Stats;
        AchievementNames = save.Achievements;
    }
}

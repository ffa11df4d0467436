/// <summary>
/// What the player spent in the current month, kept in cents and shown in euros.
/// </summary>
public class MonthEconomics
{
    public int ObligatorySpendingInCents;
    public int OptionalSpendingInCents;

    public float GetObligatorySpending()
    {
        return ObligatorySpendingInCents / 100f;
    }

    public float GetOptionalSpending()
    {
        return OptionalSpendingInCents / 100f;
    }

    public float GetAmountSpent()
    {
        return (ObligatorySpendingInCents + OptionalSpendingInCents) / 100f;
    }
}

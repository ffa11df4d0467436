using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Money
{
/// <summary>
/// A list of denomination counts kept sorted by denomination, plus a total in cents. Entries are
/// matched by ValueInCents, not by object.
/// </summary>
[System.Serializable]
    public class MoneyBreakdown
    {
    [SerializeField] List<DenominationCount> breakdown;

    [SerializeField]
    int totalValueInCents;
    public int TotalValueInCents
    { 
        // Recomputed from the entries on every read, so the result reflects the list even if the
        // stored field has drifted.
        get 
        { 
            UpdateValueInCents();
            return totalValueInCents; 
        }
    }

    public float TotalValueInEuros
    {
        get
        {
            UpdateValueInCents();
            return totalValueInCents / 100f;
        }
    }

    /// <summary>
    /// Counts pieces, not value: 2 × 500 and 3 × 10 give 5.
    /// </summary>
    public int TotalItems => breakdown.Sum(dc => dc.count);

    public IReadOnlyList<DenominationCount> Breakdown => breakdown;        

    public MoneyBreakdown(int totalValueInCents)
    {
        this.totalValueInCents = totalValueInCents;
        breakdown = new List<DenominationCount>();
    }

    void UpdateValueInCents()
    {
        this.totalValueInCents = 0;

        foreach (var denominationCount in breakdown)
        {
            this.totalValueInCents += denominationCount.TotalValue;
        }
    }

    /// <summary>
    /// Entries are copied into new DenominationCount objects, so changing counts in the copy leaves
    /// the source unchanged; denomination objects are shared.
    /// </summary>
    public MoneyBreakdown(MoneyBreakdown other)
    {
        if (other == null) throw new ArgumentNullException(nameof(other));

        this.totalValueInCents = other.totalValueInCents;
        this.breakdown = new List<DenominationCount>();

        foreach (var dc in other.breakdown)
            this.breakdown.Add(new DenominationCount(dc.denomination, dc.count));
    }

    /// <summary>
    /// Add an exact number of a given denomination to the breakdown
    /// </summary>
    /// <param name="denomination">Denomination (Bill or Coin with the actual value)</param>
    /// <param name="count">Total count of the "denomination"</param>
    public void AddDenomination(MoneyDenomination denomination, int count = 1)
    {
        // Zero or negative counts are ignored and leave the total unchanged.
        if (count <= 0) return;

        // Find or create DenominationCount
        var existing = breakdown.FirstOrDefault(dc => dc.denomination.ValueInCents == denomination.ValueInCents);
        if (existing != null)
        {
            existing.count += count;
        }
        else
        {
            breakdown.Add(new DenominationCount(denomination, count));
        }

        // Sort by value (both bills and coins)
        breakdown.Sort((a, b) => b.denomination.CompareTo(a.denomination));

        // Adding 3 of a 200-cent denomination raises the total by 600.
        totalValueInCents += denomination.ValueInCents * count;
    }

    /// <summary>
    /// Remove a specific number of a given denomination from the breakdown
    /// </summary>
    /// <param name="denomination">Value of the denomination</param>
    /// <param name="count">total count being removed</param>
    public void RemoveDenomination(MoneyDenomination denomination, int count = 1)
    {
        var existing = breakdown.FirstOrDefault(dc => dc.denomination.ValueInCents == denomination.ValueInCents);

        // Removing more than is held, or a denomination not held, does nothing at all rather than
        // removing part of it.
        if (existing == null || existing.count < count)
            return;

        existing.count -= count;
        // Empty entries are dropped so Breakdown, GetBills and GetCoins never list a zero count.
        if (existing.count == 0)
            breakdown.Remove(existing);

        totalValueInCents -= denomination.ValueInCents * count;
    }

    /// <summary>
    /// Get the count for a denomination
    /// </summary>
    public int GetCount(MoneyDenomination denomination) => breakdown.FirstOrDefault(dc => dc.denomination.ValueInCents == denomination.ValueInCents)?.count ?? 0;

    /// <summary>
    /// Get only bills from the breakdown
    /// </summary>
    public List<DenominationCount> GetBills() => breakdown.Where(dc => !dc.denomination.IsCoin).ToList();

    /// <summary>
    /// Get only coins from the breakdown
    /// </summary>
    public List<DenominationCount> GetCoins() => breakdown.Where(dc => dc.denomination.IsCoin).ToList();

    /// <summary>
    /// Validate that the breakdown adds up to the total value
    /// </summary>
    public bool IsValid() => breakdown.Sum(dc => dc.denomination.ValueInCents * dc.count) == totalValueInCents;

    /// <summary>
    /// Clear the breakdown
    /// </summary>
    public void Clear()
    {
        breakdown.Clear();
        totalValueInCents = 0;
    }

    /// <summary>
    /// Get formatted string representation
    /// </summary>
    public string GetFormattedString(bool separateBillsAndCoins = true)
    {
        // An empty list still prints the total, which recomputes to €0.00.
        if (breakdown.Count == 0)
            return $"No breakdown for €{TotalValueInEuros:F2}";

        var result = new System.Text.StringBuilder();
        result.AppendLine($"Breakdown for €{TotalValueInEuros:F2} ({TotalItems} items):");

        if (separateBillsAndCoins)
        {
            var bills = GetBills();
            var coins = GetCoins();

            if (bills.Count > 0)
            {
                result.AppendLine("Bills:");
                foreach (var denom in bills)
                    result.AppendLine($"  {denom.count}x {denom.denomination.Name}");
            }

            if (coins.Count > 0)
            {
                result.AppendLine("Coins:");
                foreach (var denom in coins)
                    result.AppendLine($"  {denom.count}x {denom.denomination.Name}");
            }
        }
        else
        {
            foreach (var denom in breakdown)
                result.AppendLine($"  {denom.count}x {denom.denomination.Name}");
        }

        // Removes the newline left by the last AppendLine.
        return result.ToString().TrimEnd();
    }

    public override string ToString()
    {
        return GetFormattedString();
    }

    /// <summary>
    /// Each entry's value in cents and count; MoneyManager.FromJson reads it back.
    /// </summary>
    public string ToJson()
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(breakdown.Select(dc => new { dc.denomination.ValueInCents, dc.count }));
    }

    /// <summary>
    /// Builds a new breakdown and never changes either operand; counts are merged by ValueInCents.
    /// </summary>
    public static MoneyBreakdown operator +(MoneyBreakdown left, MoneyBreakdown right)
    {
        if (left == null || right == null)
            throw new ArgumentNullException("Cannot add null MoneyBreakdown objects");

        // AddDenomination accumulates the total, so start from zero
        var result = new MoneyBreakdown(0);

        // Combine all denominations from left
        var combinedDenominations = new Dictionary<int, (MoneyDenomination denom, int count)>();

        // Add left denominations
        foreach (var dc in left.breakdown)
        {
            // When both sides hold the same value, the left operand's denomination object is kept.
            combinedDenominations[dc.denomination.ValueInCents] = (dc.denomination, dc.count);
        }

        // Add right denominations
        foreach (var dc in right.breakdown)
        {
            if (combinedDenominations.ContainsKey(dc.denomination.ValueInCents))
            {
                var existing = combinedDenominations[dc.denomination.ValueInCents];
                combinedDenominations[dc.denomination.ValueInCents] = (existing.denom, existing.count + dc.count);
            }
            else
            {
                combinedDenominations[dc.denomination.ValueInCents] = (dc.denomination, dc.count);
            }
        }

        // Build the result breakdown
        foreach (var entry in combinedDenominations.Values)
        {
            result.AddDenomination(entry.denom, entry.count);
        }

        return result;
    }

    /// <summary>
    /// Subtract one MoneyBreakdown from another ( -= )
    /// </summary>
    public static MoneyBreakdown operator -(MoneyBreakdown left, MoneyBreakdown right)
    {
        if (left == null || right == null)
            throw new ArgumentNullException("Cannot subtract null MoneyBreakdown objects");

        // Uses the stored total fields, not the recomputed ones.
        int newTotalValue = left.totalValueInCents - right.totalValueInCents;

        if (newTotalValue < 0)
            throw new InvalidOperationException("Subtraction would result in negative money value");

        // AddDenomination accumulates the total, so start from zero
        var result = new MoneyBreakdown(0);

        // Create a dictionary of remaining denominations after subtraction
        var remainingDenominations = new Dictionary<int, (MoneyDenomination denom, int count)>();

        // Add all left denominations
        foreach (var dc in left.breakdown)
        {
            remainingDenominations[dc.denomination.ValueInCents] = (dc.denomination, dc.count);
        }

        // Subtract right denominations
        foreach (var dc in right.breakdown)
        {
            if (remainingDenominations.ContainsKey(dc.denomination.ValueInCents))
            {
                var current = remainingDenominations[dc.denomination.ValueInCents];
                int newCount = current.count - dc.count;

                // Counts that reach exactly zero are dropped rather than kept as zero entries.
                if (newCount > 0)
                {
                    remainingDenominations[dc.denomination.ValueInCents] = (current.denom, newCount);
                }
                else if (newCount == 0)
                {
                    remainingDenominations.Remove(dc.denomination.ValueInCents);
                }
                else
                {
                    throw new InvalidOperationException(
                        $"Cannot subtract {dc.count} of {dc.denomination.Name} when only {current.count} available");
                }
            }
            else
            {
                throw new InvalidOperationException($"Cannot subtract {dc.denomination.Name} when none is available");
            }
        }

        // Build the result breakdown using AddDenomination to maintain proper structure
        foreach (var entry in remainingDenominations.Values)
        {
            result.AddDenomination(entry.denom, entry.count);
        }

        return result;
    }


}
}

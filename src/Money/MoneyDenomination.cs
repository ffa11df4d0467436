using System;
using UnityEngine;

namespace Money
{
    /// <summary>
    /// One asset per note or coin, shared by every user, so dictionaries keyed by it match by
    /// reference.
    /// </summary>
    [CreateAssetMenu]
    public class MoneyDenomination : ScriptableObject, IComparable<MoneyDenomination>
    {
        public string Name;
        public int ValueInCents;
        public bool IsCoin;

        public int CompareTo(MoneyDenomination other)
        {
            return ValueInCents.CompareTo(other.ValueInCents);
        }
    }
}

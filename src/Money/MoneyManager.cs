using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Money
{
    /// <summary>
    /// Knows every denomination asset; makes random breakdowns and restores saved ones.
    /// </summary>
    public class MoneyManager : MonoBehaviour
    {
        [SerializeField] private MoneyDenomination[] denominations;

        private static MoneyManager instance;
        public static MoneyManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindFirstObjectByType<MoneyManager>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Exact to the cent: random denominations no larger than what is left are added until
        /// nothing is.
        /// </summary>
        public MoneyBreakdown GenerateRandomBreakdown(float amountInEuros, bool onlyCoins)
        {
            int remaining = Mathf.RoundToInt(amountInEuros * 100);
            MoneyBreakdown breakdown = new MoneyBreakdown(0);
            while (remaining > 0)
            {
                List<MoneyDenomination> fitting = denominations.Where(d => d.ValueInCents <= remaining && (d.IsCoin || !onlyCoins)).ToList();
                MoneyDenomination pick = fitting[Random.Range(0, fitting.Count)];
                breakdown.AddDenomination(pick);
                remaining -= pick.ValueInCents;
            }
            return breakdown;
        }

        /// <summary>
        /// Reads what MoneyBreakdown.ToJson wrote, matching each value to its denomination asset.
        /// </summary>
        public MoneyBreakdown FromJson(string json)
        {
            MoneyBreakdown breakdown = new MoneyBreakdown(0);
            if (string.IsNullOrEmpty(json))
            {
                return breakdown;
            }
            foreach (JToken entry in JArray.Parse(json))
            {
                int valueInCents = (int)entry["ValueInCents"];
                MoneyDenomination denomination = denominations.First(d => d.ValueInCents == valueInCents);
                breakdown.AddDenomination(denomination, (int)entry["count"]);
            }
            return breakdown;
        }
    }
}

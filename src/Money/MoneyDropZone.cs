/*
 * Keeps the set of money objects lying in one UI zone and their summed value in cents, and tints
 * the zone while something is dragged over it. Objects join through AddMoney and leave through
 * RemoveMoney, and each of these adjusts the total and raises its action only when membership
 * changes. ResetDropzone forgets everything without raising actions. GetMoneyBreakdown turns the
 * current members into a MoneyBreakdown. Other code reaches the zone through Instance, which Awake
 * sets and which otherwise falls back to a scene search.
 */
using AldaRio.Audio;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Money
{
    public class MoneyDropZone : MonoBehaviour
    {
        [Header("Drop Zone Settings")]
        [SerializeField] private RectTransform dropZoneRect;

        [Header("Visual Feedback")]
        [SerializeField] private Image dropZoneBackground;
        [SerializeField] private Color normalColor = Color.white;
        [SerializeField] private Color highlightColor = Color.yellow;


        /// <summary>
        /// A HashSet makes a repeated add or remove of the same object a no-op.
        /// </summary>
        private HashSet<MoneyGameObject> moneyInZone = new HashSet<MoneyGameObject>();
        [SerializeField] int totalValueInCents;

        // Events
        public Action<MoneyGameObject> OnMoneyAddedAction;
        public Action<MoneyGameObject> OnMoneyRemovedAction;
        public RectTransform DropZoneRect => dropZoneRect;

        private static MoneyDropZone instance;
        public static MoneyDropZone Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindFirstObjectByType<MoneyDropZone>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Each object is registered first, then placed at a random point inside the zone and
        /// activated. An object already in the zone skips registration but is still moved and
        /// activated.
        /// </summary>
        public void AddMoney(List<MoneyGameObject> moneyList)
        {
            for (int i = 0; i < moneyList.Count; i++)
            {
                AddMoney(moneyList[i]);
                Vector3 randomPosition = GetRandomPosition();
                moneyList[i].transform.position = randomPosition;
                moneyList[i].gameObject.SetActive(true);
            }
        }
        public void AddMoney(MoneyGameObject money)
        {
            if (moneyInZone.Contains(money))
                return;

            moneyInZone.Add(money);
            totalValueInCents += money.MoneyDenomination.ValueInCents;
            OnMoneyAdded(money);
        }

        public void RemoveMoney(MoneyGameObject money)
        {
            // Only a member changes the total or raises the removed action, so removing an object
            // that is not in the zone does nothing.
            if (moneyInZone.Remove(money))
            {
                totalValueInCents -= money.MoneyDenomination.ValueInCents;
                OnMoneyRemoved(money);
            }
        }

        public void HighlightZone(bool highlight)
        {
            if (dropZoneBackground != null)
            {
                dropZoneBackground.color = highlight ? highlightColor : normalColor;
            }
        }

        /// <summary>
        /// Members are forgotten without raising removed actions, and the objects themselves are
        /// neither moved nor deactivated here.
        /// </summary>
        public void ResetDropzone()
        {
            moneyInZone.Clear();
            totalValueInCents = 0;
        }

        public int GetTotalValueInCents() => totalValueInCents;
        public float GetTotalValueInEuros() => totalValueInCents / 100f;

        /// <summary>
        /// Objects are grouped with their denomination as a dictionary key, and the counts go into
        /// a breakdown started at zero, which sums its own total. For example, three 50-cent coins
        /// and one 500-cent item give counts of 3 and 1 and a total of 650.
        /// </summary>
        public MoneyBreakdown GetMoneyBreakdown()
        {
            var denominationCounts = new Dictionary<MoneyDenomination, int>();

            // Group money by denomination
            foreach (var money in moneyInZone)
            {
                var denomination = money.MoneyDenomination;
                if (denominationCounts.ContainsKey(denomination))
                {
                    denominationCounts[denomination]++;
                }
                else
                {
                    denominationCounts[denomination] = 1;
                }
            }

            // Create breakdown
            var breakdown = new MoneyBreakdown(0);
            foreach (var kvp in denominationCounts)
            {
                var denomination = kvp.Key;
                var count = kvp.Value;

                breakdown.AddDenomination(denomination, count);
            }

            return breakdown;
        }

        private void OnMoneyAdded(MoneyGameObject money)
        {
            OnMoneyAddedAction?.Invoke(money);
        }

        private void OnMoneyRemoved(MoneyGameObject money)
        {
            OnMoneyRemovedAction?.Invoke(money);
        }

        private Vector3 GetRandomPosition()
        {
            Rect rect = dropZoneRect.rect;

            // The inset is a fifth of xMax and yMax. With a centred pivot and a rect 400 wide,
            // xMax is 200, the inset is 40, and x falls between -160 and 160.
            float xOffset = rect.xMax * 0.2f;
            float yOffset = rect.yMax * 0.2f;

            float minX = rect.xMin + xOffset;
            float maxX = rect.xMax - xOffset;
            float minY = rect.yMin + yOffset;
            float maxY = rect.yMax - yOffset;

            float x = UnityEngine.Random.Range(minX, maxX);
            float y = UnityEngine.Random.Range(minY, maxY);

            Vector3 localPos = new Vector3(x, y, 0f);

            // The point is picked in the rect's local space and converted to a world position.
            return dropZoneRect.TransformPoint(localPos);
        }




    }
}

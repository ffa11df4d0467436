/*
 * Holds money objects in per-denomination slots and stacks each new one a fixed step above the one
 * before. It keeps a count per denomination and a list of members. Awake pairs each entry of
 * moneyDenominationTransforms with the slot at the same index in moneyPositions, so the two arrays
 * must line up. GetBreakdown turns the counts into a MoneyBreakdown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Money
{
    public class Wallet : MonoBehaviour
    {
        private Dictionary<MoneyDenomination, Transform> walletMoneyDenominationPositions = new Dictionary<MoneyDenomination, Transform>();
        private Dictionary<MoneyDenomination, int> walletDenominationCount = new Dictionary<MoneyDenomination, int>();

        [SerializeField] MoneyGameObject[] moneyDenominationTransforms;
        [SerializeField] RectTransform[] moneyPositions;
        private List<MoneyGameObject> moneyInWallet = new List<MoneyGameObject>();

        /// <summary>
        /// This is the vertical local spacing between stacked items: an item added when its slot
        /// already counts 2 sits 10 units up.
        /// </summary>
        const float offsetStep = 5f;

        [SerializeField] RectTransform walletDropZone;
        public RectTransform RectTransform => walletDropZone;

        private static Wallet instance;
        public static Wallet Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindFirstObjectByType<Wallet>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            Initilize();
        }


        void Initilize()
        {
            instance = this;
            Canvas.ForceUpdateCanvases();

            // Dictionary.Add throws if two entries have equal denominations. moneyPositions needs
            // at least as many entries as moneyDenominationTransforms.
            for (int i = 0; i < moneyDenominationTransforms.Length; ++i)
            {
                var denomination = moneyDenominationTransforms[i].MoneyDenomination;

                walletMoneyDenominationPositions.Add(denomination, moneyPositions[i]);
                walletDenominationCount.Add(denomination, 0);
            }
        }

        public void ShowMoney(List<MoneyGameObject> moneyGameObjects)
        {
            for (int i = 0; i < moneyGameObjects.Count; ++i)
            {
                AddMoney(moneyGameObjects[i]);
            }
        }


        public void AddMoney(MoneyGameObject moneyGameObject)
        {
            var moneyDenomination = moneyGameObject.MoneyDenomination;

            // The indexer throws for a denomination the wallet was not set up with.
            moneyGameObject.transform.SetParent(walletMoneyDenominationPositions[moneyDenomination]);
            moneyGameObject.transform.localPosition = Vector3.zero;
            moneyGameObject.transform.localPosition += new Vector3(0, walletDenominationCount[moneyDenomination] * offsetStep, 0);

            moneyGameObject.gameObject.SetActive(true);
            moneyInWallet.Add(moneyGameObject);

            walletDenominationCount[moneyDenomination]++;
        }


        public void RemoveMoney(MoneyGameObject moneyGameObject)
        {
            // Only a member lowers the count, so removing an object that is not in the wallet has
            // no effect. The other stacked objects keep their positions.
            if (moneyInWallet.Contains(moneyGameObject))
            {
                var moneyDenomination = moneyGameObject.MoneyDenomination;
                walletDenominationCount[moneyDenomination]--;

                moneyInWallet.Remove(moneyGameObject);
            }
        }


        public void ResetWallet()
        {
            // The keys are copied first so the loop does not enumerate the dictionary it writes
            // to. Every slot stays registered with a count of zero.
            foreach (var denomination in new List<MoneyDenomination>(walletDenominationCount.Keys))
            {
                walletDenominationCount[denomination] = 0;
            }

            moneyInWallet.Clear();
        }

        public MoneyBreakdown GetBreakdown()
        {
            MoneyBreakdown breakdown = new MoneyBreakdown(0);

            // AddDenomination's guard drops denominations with a count of zero, so only
            // denominations actually held appear.
            foreach (var denomination in walletDenominationCount.Keys)
            {
                var count = walletDenominationCount[denomination];
                breakdown.AddDenomination(denomination, count);
            }

            return breakdown;
        }


    }
}

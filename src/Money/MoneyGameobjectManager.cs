/*
 * Shows a requested set of money by pulling note and coin objects from per-denomination pools and
 * handing them to the wallet or the drop zone. Awake builds the pools from the serialized prefabs,
 * and each prefab becomes the first pooled object of its denomination. ShowMoney begins with
 * HideAllMoney, which resets the wallet and zone and returns every object handed out so far to its
 * pool. ShowMoney then takes or clones one object per counted item.
 */
using AldaRio.General;
using System.Collections.Generic;
using UnityEngine;

namespace Money
{
    public class MoneyGameobjectManager : MonoBehaviour
    {
        [SerializeField] MoneyGameObject[] moneyPrefabs;
        [SerializeField] RectTransform tableRect;

        /// <summary>
        /// Holds the object cloned when a denomination's pool is empty. Keys come from each
        /// prefab's denomination, and Add throws if two prefabs have equal keys.
        /// </summary>
        private Dictionary<MoneyDenomination, GameObject> moneyDenominationMap = new Dictionary<MoneyDenomination, GameObject>();
        private Dictionary<MoneyDenomination, Queue<GameObject>> moneyPool = new Dictionary<MoneyDenomination, Queue<GameObject>>();
        private List<GameObject> activeMoneyObjects = new List<GameObject>();

        const float offsetStep = 10f;

        // Singleton
        private static MoneyGameobjectManager instance;
        public static MoneyGameobjectManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindFirstObjectByType<MoneyGameobjectManager>();
                }
                return instance;
            }
        }

        [SerializeField] Transform moneyParent;
        [SerializeField] Canvas canvas;

        private void Awake()
        {
            instance = this;
            // Initialize reads Wallet.Instance and MoneyDropZone.Instance, which find their
            // objects in the scene if those objects' own Awake has not run yet.
            Initialize();
        }

        private void Initialize()
        {
            for (int i = 0; i < moneyPrefabs.Length; ++i)
            {
                MoneyDenomination denomination = moneyPrefabs[i].MoneyDenomination;
                moneyDenominationMap.Add(denomination, moneyPrefabs[i].gameObject);

                Queue<GameObject> poolQueue = new Queue<GameObject>();
                // The prefab object itself is the first pooled item, so the first request for a
                // denomination reuses it instead of cloning.
                poolQueue.Enqueue(moneyPrefabs[i].gameObject);
                moneyPool.Add(denomination, poolQueue);

                // Deactivated so it stays hidden until handed out; clones made from it later also
                // start inactive.
                moneyPrefabs[i].gameObject.SetActive(false);
                moneyPrefabs[i].Initialize(canvas, moneyParent, Wallet.Instance, MoneyDropZone.Instance);
            }
        }

        // Used to auto instantiate the money needed and display
        public void ShowMoney(ShowMoneyInfo showMoneyInfo)
        {
            HideAllMoney();
            int offsetIndex = 0;
            foreach (var entry in showMoneyInfo.MoneyBreakdown.Breakdown)
            {
                // Lookup is by denomination key, not by value in cents. An entry whose
                // denomination is not a key is skipped with a warning.
                if (!moneyDenominationMap.ContainsKey(entry.denomination))
                {
                    Debug.LogWarning("No prefab found for denomination: " + entry.denomination.Name);
                    continue;
                }

                GameObject prefab = moneyDenominationMap[entry.denomination];
                List<MoneyGameObject> moneyGameObjectList = new List<MoneyGameObject>();
                for (int j = 0; j < entry.count; ++j)
                {
                    MoneyGameObject moneyGameObject = GetPooledMoney(entry.denomination, prefab);
                    moneyGameObject.transform.localScale = Vector3.one;
                    moneyGameObjectList.Add(moneyGameObject);

                    // Recorded so HideAllMoney can deactivate it and return it to the pool.
                    activeMoneyObjects.Add(moneyGameObject.gameObject);
                }

                // For any other Position value the objects are tracked but left inactive and
                // unplaced, since only the wallet and the zone activate them.
                if (showMoneyInfo.Position == Position.WALLET)
                {
                    Wallet.Instance.ShowMoney(moneyGameObjectList);
                }
                else if (showMoneyInfo.Position == Position.DROPZONE)
                {
                    MoneyDropZone.Instance.AddMoney(moneyGameObjectList);
                }

                offsetIndex++;
            }
        }


        private MoneyGameObject GetPooledMoney(MoneyDenomination denomination, GameObject prefab)
        {
            if (!moneyPool.TryGetValue(denomination, out var poolQueue))
            {
                poolQueue = new Queue<GameObject>();
                moneyPool[denomination] = poolQueue;
            }

            if (poolQueue.Count > 0)
            {
                return poolQueue.Dequeue().GetComponent<MoneyGameObject>();
            }

            // A clone needs its own Initialize call for its canvas, parent, wallet and zone.
            var obj = Instantiate(prefab, moneyParent).GetComponent<MoneyGameObject>();
            obj.Initialize(canvas, moneyParent, Wallet.Instance, MoneyDropZone.Instance);
            return obj;
        }

        public void HideAllMoney()
        {
            Wallet.Instance.ResetWallet();
            MoneyDropZone.Instance.ResetDropzone();
            foreach (var obj in activeMoneyObjects)
            {
                obj.SetActive(false);

                // Each object is re-queued under its own denomination; an object without a
                // MoneyGameObject is only deactivated.
                if (obj.TryGetComponent<MoneyGameObject>(out var money))
                {
                    var denomination = money.MoneyDenomination;
                    if (!moneyPool.ContainsKey(denomination))
                        moneyPool[denomination] = new Queue<GameObject>();

                    moneyPool[denomination].Enqueue(obj);
                }
            }

            activeMoneyObjects.Clear();
        }

    }
}

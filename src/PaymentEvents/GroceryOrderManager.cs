/*
 * Runs the grocery order minigame. It binds each item container to the library item with the same
 * index and keeps a cents total from the containers' increase and decrease callbacks. It then
 * starts a payment event for that total through PaymentEventManager. StartGroceryOrder resets the
 * counts and total before the minigame panel is shown, so each order starts at zero.
 */
using AldaRio.General;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PaymentEvents
{
  public class GroceryOrderManager : MonoBehaviour
  {
    [SerializeField] private GroceryLibrary groceryLibrary;

    [SerializeField] private GroceryItemContainer[] containers;

    [SerializeField] private TMP_Text totalPriceText;

    [SerializeField] private Button makeOrderButton;

    /// <summary>
    /// Running total in cents: the sum of each item's price times its count.
    /// </summary>
    private int totalPrice;

    private static GroceryOrderManager instance;

    public static GroceryOrderManager Instance
    {
      get
      {
        if (instance == null)
        {
          instance = FindFirstObjectByType<GroceryOrderManager>();
        }

        return instance;
      }
    }

    /// <summary>
    /// Shared event template. Each order overwrites its average cost before starting the event.
    /// </summary>
    [SerializeField]private PaymentEvent paymentEventTemplate;

    private void Awake()
    {
      instance = this;
      Initialize();
    }

    private void Initialize()
    {
      for (int i = 0; i < containers.Length; i++)
      {
        // Container i shows library item i, so Items must hold at least as many entries as there
        // are containers.
        containers[i].SetContainer(groceryLibrary.Items[i]);

        containers[i].OnIncreaseItem += IncreasePrice;
        containers[i].OnDecreaseItem += DecreasePrice;
      }

      makeOrderButton.onClick.AddListener(StartEvent);
    }

    private void IncreasePrice(int amount)
    {
      totalPrice += amount;
      ChangeTotalText();
    }

    private void DecreasePrice(int amount)
    {
      totalPrice -= amount;
      ChangeTotalText();
    }

    private void ChangeTotalText()
    {
      float price = totalPrice / 100f;
      totalPriceText.text = price.ToString("F2") + " €";
    }

    private void StartEvent()
    {
      // If the template has IsCostRandomized set, StartEvent still varies this total.
      paymentEventTemplate.AverageCostInCents = totalPrice;
      PaymentEventManager.Instance.StartEvent(paymentEventTemplate);
    }

    public void StartGroceryOrder()
    {
      totalPrice = 0;
      float price = totalPrice / 100f;
      totalPriceText.text = price.ToString("F2") + " €";
      for (int i = 0; i < containers.Length; i++)
      {
        containers[i].ResetCount();
      }
      // The panel transition is started without awaiting it.
      TransitionManager.Instance.Transition(PanelTag.ORDER_MINIGAME, false);
      
    }
  }
}

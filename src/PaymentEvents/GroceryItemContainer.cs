/*
 * One grocery item row: it shows the item's icon and price and keeps a count changed by its plus
 * and minus buttons. It reports every change as the item's price in cents, so an owner can keep a
 * running total.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PaymentEvents
{
  public class GroceryItemContainer : MonoBehaviour
  {
    [SerializeField] private Image productImage;

    [SerializeField] private TMP_Text priceText;

    [SerializeField] private TMP_Text amountText;

    [SerializeField] private Button increaseAmountButton;
    [SerializeField] private Button decreaseAmountButton;

    /// <summary>
    /// The item's price in cents, and the value sent with each increase or decrease.
    /// </summary>
    private int itemPrice;
    private int amount;

    public Action<int> OnIncreaseItem;
    public Action<int> OnDecreaseItem;

    public void SetContainer(GroceryItem groceryItem)
    {
      productImage.sprite = groceryItem.Icon;
      productImage.preserveAspect = true;
      float price = groceryItem.CostInCents / 100f;
      itemPrice = groceryItem.CostInCents;

      priceText.text = price.ToString("F2");
      amountText.text = "";

      // Each call adds another pair of listeners, so calling this again would make one click count
      // more than once.
      increaseAmountButton.onClick.AddListener(IncreaseAmount);
      decreaseAmountButton.onClick.AddListener(DecreaseAmount);
    }
    
    /// <summary>
    /// Clears the count and its text without raising a decrease, so the owner must reset its own
    /// total too.
    /// </summary>
    public void ResetCount()
    {
      amount = 0;
      amountText.text = "";
    }

    /// <summary>
    /// No upper limit. Each click reports one more item price to the owner.
    /// </summary>
    private void IncreaseAmount()
    {
      amount++;
      amountText.text = amount.ToString();
      OnIncreaseItem?.Invoke(itemPrice);
    }

    /// <summary>
    /// At zero nothing is reported, so the owner's total can't drop below the sum of the listed
    /// items.
    /// </summary>
    private void DecreaseAmount()
    {
      if (amount > 0)
      {
        amount--;
        amountText.text = amount.ToString();
        OnDecreaseItem?.Invoke(itemPrice);
      }

      if (amount <= 0)
      {
        amount = 0;
        amountText.text = "";

      }
    }
  }
}

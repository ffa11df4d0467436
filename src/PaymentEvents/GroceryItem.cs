/*
 * A grocery item's icon and its price in cents.
 */
using System;
using UnityEngine;

namespace PaymentEvents
{
  [Serializable]
  public class GroceryItem
  {
    public Sprite Icon;
    public int CostInCents;
  }
}

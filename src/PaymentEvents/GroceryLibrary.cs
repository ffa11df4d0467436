/*
 * A ScriptableObject asset listing the grocery items offered in the order minigame.
 */
using UnityEngine;

namespace PaymentEvents
{
  [CreateAssetMenu]
  public class GroceryLibrary : ScriptableObject
  {
    public GroceryItem[] Items;
  }
}

using System;
using Money;
using UnityEngine;

[Serializable]
public class Product
{
    public string Title;
    public Sprite Image;
    public float Cost;
    // Payments handed over in the count-change minigame, each worth more than Cost.
    public MoneyBreakdown[] ChangeMinigameMoneyBreakdown;
}

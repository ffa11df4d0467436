/*
 * Inspector data for one payment event: its type, texts, average cost in cents, optional and
 * randomized flags, icon, backgrounds and panel tag.
 */
using System;
using AldaRio.General;
using UnityEngine;

namespace PaymentEvents
{
  [Serializable]
  public class PaymentEvent
  {
    public Type Type;
    public string Name;
    public string ScreenTitle;
    public string Description;
    public int AverageCostInCents;
    public bool IsCostRandomized;
    public bool IsEventOptional;
    public Sprite Icon;
    public Color IconColor = Color.white;
    public Sprite BackgroundImage;
    public Sprite DetailsBackgroundSprite;
    public PanelTag panelTag;
  }
}

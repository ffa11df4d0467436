/*
 * Fills one calendar cell from a Day and the PaymentEvent chosen for it, and recolors the cell as
 * days pass. StartEvent hands the stored event to GroceryOrderManager for food orders and to
 * PaymentEventManager otherwise. SetDay must run before StartEvent or GetEventIcon, since it
 * stores the event and sets the icon.
 */
using PaymentEvents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Calendar
{
  /// <summary>
  /// One cell of the calendar grid: the day's number, its event icon and a background that marks
  /// the current and passed days.
  /// </summary>
  public class DayContainer : MonoBehaviour
  {
    [SerializeField] private TMP_Text dayNumberText;
    [SerializeField] private Image eventIcon;
    [SerializeField] private Image background;

    [SerializeField] private Color normalColor = Color.white;
    [SerializeField] private Color currentDayColor = Color.yellow;
    [SerializeField] private Color passedDayColor = new Color(0.6f, 0.6f, 0.6f);

    private PaymentEvent paymentEvent;

    /// <summary>
    /// A cell that falls outside the month is hidden, not destroyed.
    /// </summary>
    public void DayOutOfMonth()
    {
      gameObject.SetActive(false);
    }

    public void SetDay(Day day, PaymentEvent paymentEvent)
    {
      this.paymentEvent = paymentEvent;
      dayNumberText.text = day.DayOfTheMonth.ToString();
      // The background is reset here so that a reused cell drops an earlier current or passed
      // color.
      background.color = normalColor;

      bool hasEvent = day.PaymentEventType != Type.NO_EVENT;
      eventIcon.gameObject.SetActive(hasEvent);
      eventIcon.sprite = hasEvent ? paymentEvent.Icon : null;
      eventIcon.color = paymentEvent.IconColor;
    }

    public void SetAsCurrentDay()
    {
      background.color = currentDayColor;
    }

    public void DayPassed()
    {
      background.color = passedDayColor;
    }

    public Sprite GetEventIcon()
    {
      return eventIcon.sprite;
    }

    public void StartEvent()
    {
      if (paymentEvent.Type == Type.FOOD_ORDER_EVENT)
      {
        GroceryOrderManager.Instance.StartGroceryOrder();
        return;
      }
      PaymentEventManager.Instance.StartEvent(paymentEvent);
    }
  }
}

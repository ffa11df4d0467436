/*
 * Fills one event screen (title, name, details background, cost and optional background image)
 * from a payment event and a cost already worked out by the caller.
 */
using AldaRio.General;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PaymentEvents
{
  public class EventContainer : MonoBehaviour
  {
    [SerializeField] private TMP_Text screenTitle;

    [SerializeField] private Image backgroundImage;

    [SerializeField] private TMP_Text titleText;

    [SerializeField] private TMP_Text costText;

    [SerializeField] private TMP_Text descriptionText;
    [SerializeField] private Image detailsBackgroundImage;

    public void ShowEvent(PaymentEvent paymentEvent, float cost)
    {
      screenTitle.text = paymentEvent.ScreenTitle;
      titleText.text = paymentEvent.Name;
      detailsBackgroundImage.sprite = paymentEvent.DetailsBackgroundSprite;
      descriptionText.text = "";
      // The cost is given in currency units and shown with two decimals and a euro sign. Example:
      // 12.5 is shown as "12.50€", with the separator following the current culture.
      costText.text = cost.ToString("F2") + "€";
      // An event with no background hides the previous event's image.
      if (paymentEvent.BackgroundImage != null)
      {
        backgroundImage.gameObject.SetActive(true);
        backgroundImage.sprite = paymentEvent.BackgroundImage;
      }
      else
      {
        backgroundImage.gameObject.SetActive(false);
      }
    }

  }
}

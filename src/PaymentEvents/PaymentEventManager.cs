/*
 * Runs a single payment event. StartEvent shows the event's screen and cost, the panel and the
 * player's money, then enables paying after a delay. TryPaying scores the amount in the drop zone
 * against costInCents and records the result. Closing a result popup calls Close, which raises
 * OnGameEnd, writes the wallet back to the player and saves. costInCents, eventType, isOptional
 * and currentContainer are set by StartEvent and read by the later steps.
 */
using System.Threading.Tasks;
using Achievements;
using Analytics;
using AldaRio.Audio;
using AldaRio.General;
using Money;
using Popup;
using UnityEngine;
using UnityEngine.UI;

namespace PaymentEvents
{
  public class PaymentEventManager : MonoBehaviour
  {
    [SerializeField] private MoneyDropZone moneyDropZone;
    [SerializeField] private EventContainer billContainer;
    [SerializeField] private EventContainer optionalEventContainer;

    [SerializeField] private Button payButton;

    private const float RANDOM_COST_RANGE = 0.3f;
    /// <summary>
    /// The current event's cost in cents, used by the balance check, the payment scoring, the
    /// spending record and analytics.
    /// </summary>
    private int costInCents;

    private static PaymentEventManager instance;

    public static PaymentEventManager Instance
    {
      get
      {
        if (instance == null)
        {
          instance = FindFirstObjectByType<PaymentEventManager>();
        }

        return instance;
      }
    }

    /// <summary>
    /// Raised only from Close, after a result popup is dismissed.
    /// </summary>
    public event System.Action OnGameEnd;

    private EventContainer currentContainer;

    private bool isOptional;
    private Type eventType;

    /// <summary>
    /// The pay button stays hidden until the panel transition has finished, the money is shown and
    /// six more seconds have passed. Listeners are cleared so each event has exactly one TryPaying
    /// handler.
    /// </summary>
    public async Task StartEvent(PaymentEvent paymentEvent)
    {
      payButton.gameObject.SetActive(false);
      currentContainer = GetContainer(paymentEvent);
      costInCents = paymentEvent.IsCostRandomized ? RandomCostRange(paymentEvent.AverageCostInCents) : paymentEvent.AverageCostInCents;
      float cost = costInCents / 100f;
      
      currentContainer.ShowEvent(paymentEvent, cost);
      payButton.onClick.RemoveAllListeners();
      payButton.onClick.AddListener(TryPaying);
      eventType = paymentEvent.Type;

      await ShowPanel(paymentEvent.panelTag);
      ShowMoneyInfo moneyInfo = new ShowMoneyInfo(AldaRio.General.Position.WALLET, Player.GetMoneyBreakdown());
      MoneyGameobjectManager.Instance.ShowMoney(moneyInfo);

      await Task.Delay(6000);

      payButton.gameObject.SetActive(true);
      // When the wallet total is below the cost, a popup offers only closing the event, which then
      // ends unpaid.
      CheckPlayerBalance();
    }

    private void CheckPlayerBalance()
    {
      MoneyBreakdown playerMoney = Player.GetMoneyBreakdown();
      if (playerMoney.TotalValueInCents < costInCents)
      {
        ShowInsufficientFundsMessage();
      }
    }

    private async Task ShowPanel(PanelTag panelTag)
    {
      await TransitionManager.Instance.Transition(panelTag, true);
    }

    /// <summary>
    /// Also sets isOptional, which RecordPayment later passes on with the spending.
    /// </summary>
    private EventContainer GetContainer(PaymentEvent paymentEvent)
    {
      if (IsOptionalEvent(paymentEvent))
      {
        isOptional = true;
        return optionalEventContainer;
      }
      isOptional = false;
      return billContainer;
    }

    /// <summary>
    /// Optional here is decided by a fixed list of four types, separately from the event's
    /// IsEventOptional flag.
    /// </summary>
    private bool IsOptionalEvent(PaymentEvent paymentEvent)
    {
      Type type = paymentEvent.Type;
      return type == Type.DINNER_EVENT ||
              type == Type.FOOD_ORDER_EVENT ||
              type == Type.SHOPPING_EVENT ||
              type == Type.TRAVEL_EVENT;
    }

    /// <summary>
    /// Varies the cost by up to 30% either way, then rounds down to a multiple of 5 for positive
    /// results. Example: 1000 gives a range of ±300, a draw of 1187 becomes 1185.
    /// </summary>
    private int RandomCostRange(int cost)
    {
      float range = cost * RANDOM_COST_RANGE;
      int randomizedCost = Mathf.RoundToInt(Random.Range(-range, range) + cost);
      return randomizedCost - randomizedCost % 5;
    }

    /// <summary>
    /// An overpayment scores 1, an exact payment 2 and an underpayment 0. Spending is recorded only
    /// when at least the cost was tendered.
    /// </summary>
    private void TryPaying()
    {
      int tenderedValueInCents = moneyDropZone.GetTotalValueInCents();
      
      // The change in currency units. Example: 2000 tendered against 1185 gives 8.15.
      float change = (tenderedValueInCents - costInCents) / 100f;

      int score = 0;
      if (tenderedValueInCents > costInCents)
      {
        ShowOverpaidMessage(change);
        GiveChange(change);
        RecordPayment();
        score = 1;
      }
      else if (tenderedValueInCents == costInCents)
      {
        ShowPerfectPaymentMessage();
        RecordPayment();
        score = 2;
      }
      else
      {
        // No close action is set for this popup here, so Close and OnGameEnd are not triggered
        // from this branch.
        ShowUnderpaidMessage();
      }

      OnEventEnd(score);
    }

    /// <summary>
    /// Records the score for the event type, plays a sound for scores 1 and 2 only, counts perfect
    /// payments, and runs the achievement check and analytics for every score.
    /// </summary>
    private void OnEventEnd(int score)
    {
      
      Player.Stats.AddEvaluation(eventType, score);
      if (score == 1)
      {
        AudioManager.PlayAudio(AudioTag.CORRECT);
      }
      else if (score == 2)
      {
        AudioManager.PlayAudio(AudioTag.PERFECT);
        Player.Stats.PerfectPayments++;
      }

      AchievementManager.Instance.CheckAchievements();
      AnalyticsManager.SendAnalytics(eventType, score, costInCents);
    }

    private void RecordPayment()
    {
      Player.AddSpenting(costInCents, isOptional);
    }

    /// <summary>
    /// Builds a random breakdown worth the change, adds it to the current wallet breakdown and
    /// shows the total at the wallet position.
    /// </summary>
    private void GiveChange(float amount)
    {
      MoneyBreakdown randomChange = MoneyManager.Instance.GenerateRandomBreakdown(amount, false);
      randomChange += Wallet.Instance.GetBreakdown();
      ShowMoneyInfo showMoneyInfo = new ShowMoneyInfo(AldaRio.General.Position.WALLET, randomChange);

      MoneyGameobjectManager.Instance.ShowMoney(showMoneyInfo);
    }

    private void ShowPerfectPaymentMessage()
    {
      PopupCreateInfo popupCreateInfo = PopupManager.GetPerfectPaymentInfo();
      popupCreateInfo.RightButtonCreateInfo.OnClickAction = () =>
      {
        Close();
      };
      PopupManager.ShowPopup(popupCreateInfo);
    }

    private void ShowOverpaidMessage(float changeAmount)
    {
      PopupCreateInfo popupCreateInfo = PopupManager.GetOverpaidInfo(changeAmount);
      popupCreateInfo.RightButtonCreateInfo.OnClickAction = () =>
      {
        Close();
      };
      PopupManager.ShowPopup(popupCreateInfo);
    }

    private void ShowUnderpaidMessage()
    {
      PopupManager.ShowPopup(PopupManager.GetUnderpaidInfo());
    }

    private void ShowInsufficientFundsMessage()
    {
      PopupCreateInfo popupCreateInfo = PopupManager.GetInsufficientFundsInfo();
      popupCreateInfo.RightButtonCreateInfo.OnClickAction = () =>
      {
        Close();
      };
      PopupManager.ShowPopup(popupCreateInfo);
      AudioManager.PlayAudio(AudioTag.FAILED);
    }

    /// <summary>
    /// OnGameEnd is raised first, so the calendar starts its transition back. After that, the
    /// player's money is set from the wallet, the money objects are hidden and the game is saved.
    /// </summary>
    private void Close()
    {
      OnGameEnd?.Invoke();
      Player.ChangeMoneyBreakdown(Wallet.Instance.GetBreakdown());
      payButton.gameObject.SetActive(false);
      MoneyGameobjectManager.Instance.HideAllMoney();
      SaveManager.SaveGame();
    }
  }
}

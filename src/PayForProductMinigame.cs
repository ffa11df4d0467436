/*
 * Runs a payment minigame. Each round shows a random product, fills the wallet with generated
 * money and lets the player move money into the drop zone. The try-paying button compares the drop
 * zone total with the cost in whole cents. It scores 0 for underpaying, 1 for overpaying and 2 for
 * an exact payment, and records every result. The overpaid and exact popups start a new round from
 * their right button. StartGame wires the buttons and starts the transition before the first
 * round.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AldaRio.General;
using Money;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using AldaRio.Audio;
using Achievements;

public class PayForProductMinigame : MonoBehaviour
{
    [SerializeField] private ProductList productList;
    [SerializeField] private Image productImage;
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text costText;
    [SerializeField] private TMP_Text productTitleText;
    [SerializeField] private MoneyDropZone moneyDropZone;
    [SerializeField] private Button tryPayingButton;
    [SerializeField] private Button endGameButton;


    // private variables
    private float costAmount;
    /// <summary>
    /// RoundToInt absorbs float error in Cost * 100; a cost of 2.99 becomes 299.
    /// </summary>
    private int costInCents;
    private bool isStarting = false;


    [SerializeField] private Canvas minigameCanvas;
    private List<int> usedProductIndeces = new List<int>();
    /// <summary>
    /// Draws without repeats: each index is used once per pass, then the list is cleared.
    /// </summary>
    private Product GetRandomProduct()
    {
        List<int> availableIndices = Enumerable.Range(0, productList.Products.Length)
                                     .Where(i => !usedProductIndeces.Contains(i))
                                     .ToList();
        if (availableIndices.Count == 0)
        {
            // Reset
            usedProductIndeces.Clear();
            availableIndices = Enumerable.Range(0, productList.Products.Length).ToList();
        }

        int randomAvailableIndex = Random.Range(0, availableIndices.Count);
        int productIndex = availableIndices[randomAvailableIndex];

        usedProductIndeces.Add(productIndex);
        return productList.Products[productIndex];
    }

    private void ShowProduct(Product product)
    {
        productTitleText.text = product.Title;
        productImage.sprite = product.Image;
        productImage.preserveAspect = true;
        costText.text = product.Cost.ToString("F2") + "€";
    }

    private void GiveWalletMoney()
    {
        // Two breakdowns are generated for the cost, one with the flag false and one with it true,
        // and summed into the wallet content.
        MoneyBreakdown notesAndCoins = MoneyManager.Instance.GenerateRandomBreakdown(costAmount, false);
        MoneyBreakdown coinsOnly = MoneyManager.Instance.GenerateRandomBreakdown(costAmount, true);

        MoneyBreakdown walletMoney = notesAndCoins + coinsOnly;
        ShowMoneyInfo moneyInfo = new ShowMoneyInfo(Position.WALLET, walletMoney);

        MoneyGameobjectManager.Instance.ShowMoney(moneyInfo);
    }


    //should be invoked, when there is no current unfinished game
    private void StartPaymentMinigame()
    {
        Product product = GetRandomProduct();
        costAmount = product.Cost;
        costInCents = Mathf.RoundToInt(product.Cost * 100);

        ShowProduct(product);
        GiveWalletMoney();
        // The drop zone is reset on every round, since this method also runs from the popup
        // buttons.
        moneyDropZone.ResetDropzone();

        // Button
        endGameButton.onClick.RemoveAllListeners();
        endGameButton.onClick.AddListener(EndGame);

        titleText.text = "Pay for this item";
    }

    private void Initialize()
    {
        tryPayingButton.onClick.RemoveAllListeners();
        tryPayingButton.onClick.AddListener(TryPay);
        tryPayingButton.gameObject.SetActive(true);
    }

    /* Button Listeners */
    public void StartGame()
    {
        if (isStarting)
        {
            return;
        }

        Debug.Log("Start");
        Initialize();
        // Not awaited: StartAsync runs to its first await and returns, then the canvas is shown.
        StartAsync();

        minigameCanvas.gameObject.SetActive(true);
        isStarting = true;
    }

    private async Task StartAsync()
    {
        await TransitionManager.Instance.Transition(PanelTag.PAY_MINIGAME, false);

        StartPaymentMinigame();
        isStarting = false;

        Debug.Log("Completed");
        
    }

    public void EndGame()
    {
        // With TryPay removed and the button hidden, paying is impossible until Initialize rewires
        // it on the next StartGame.
        tryPayingButton.onClick.RemoveListener(TryPay);
        tryPayingButton.gameObject.SetActive(false);

        minigameCanvas.gameObject.SetActive(false);

    }

    private void TryPay()
    {
        // Integer cents on both sides: with cost 299, a drop of 500 is overpaid, 299 is exact and
        // 250 is underpaid.
        int dropZoneMoney = moneyDropZone.GetTotalValueInCents();

        if (dropZoneMoney > costInCents)
        {
            ShowOverpaidMessage(dropZoneMoney);
            OnGameEnd(1);
        }
        else if (dropZoneMoney == costInCents)
        {
            ShowPerfectPaymentMessage();
            OnGameEnd(2);
        }
        else
        {
            ShowUnderpaidMessage();
            OnGameEnd(0);
        }
    }

    private void ShowPerfectPaymentMessage()
    {
        Popup.PopupCreateInfo info = Popup.PopupManager.GetPerfectPaymentInfo();
        info.RightButtonCreateInfo.OnClickAction = () => {
            StartPaymentMinigame();
        };

        Popup.PopupManager.ShowPopup(info);

    }

    private void ShowOverpaidMessage(int dropZoneMoney)
    {
        // Excess in euros: 500 minus 299 is 201 cents, and dividing by 100f gives 2.01.
        float overpaidValue = (dropZoneMoney - costInCents) / 100f;

        Popup.PopupCreateInfo info = Popup.PopupManager.GetOverpaidInfo(overpaidValue);
        info.RightButtonCreateInfo.OnClickAction = () => {
            StartPaymentMinigame();
        };

        Popup.PopupManager.ShowPopup(info);

    }

    private void ShowUnderpaidMessage()
    {
        // No next-round action is set on this popup here.
        Popup.PopupCreateInfo info = Popup.PopupManager.GetUnderpaidInfo();
        Popup.PopupManager.ShowPopup(info);

    }

    private void OnGameEnd(int score)
    {
        AudioManager.PlayAudio(AudioTag.PERFECT);

        // Every outcome plays the same clip and is recorded; only score 2 also counts a perfect
        // payment.
        Player.Stats.AddEvaluation(PaymentEvents.Type.PAY_MINIGAME, score);

        // Check perfect payment
        if(score == 2)
        {
            Player.Stats.PerfectPayments++;
        }
        AchievementManager.Instance.CheckAchievements();

        // Analytics receive the cost in cents, not the paid amount.
        Analytics.AnalyticsManager.SendAnalytics(PaymentEvents.Type.PAY_MINIGAME, score, costInCents);
    }
}

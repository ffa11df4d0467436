/*
 * Runs a change-counting quiz. Each round picks a product, places one of its preset payments in
 * the drop zone and asks the shared questionnaire for the change, offered as four shuffled
 * options. StartGame shows the canvas and starts an async transition, and after it the class hooks
 * the questionnaire's correct-answer callback and builds the first question. A correct answer
 * opens a popup whose right button starts the next round, and records stats, achievements,
 * analytics and a save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AldaRio.General;
using Money;
using UnityEngine;
using UnityEngine.UI;
using AldaRio.Audio;
using TMPro;

public class CountChangeMinigame : MonoBehaviour
{
    [SerializeField] private Image productImage;
    [SerializeField] private TMP_Text costText;
    [SerializeField] private TMP_Text productTitleText;
    [SerializeField] private MoneyDropZone moneyDropZone;
    [SerializeField] private ProductList productList;

    // private variables
    private Product currentProduct;
    private MoneyBreakdown currentPayment;
    /// <summary>
    /// Blocks repeated StartGame calls until StartAsync has built the first question.
    /// </summary>
    private bool isStarting = false;
    private float correctChangeInEuro;

    [SerializeField] private Canvas minigameCanvas;
    [SerializeField] private Button endGameButton;

    private List<int> usedProductIndeces = new List<int>();

    public void StartGame()
    {
        if (isStarting)
        {
            return;
        }

        isStarting = true;
        // Not awaited: StartAsync runs to its first await and returns, so the canvas is shown
        // while the transition plays.
        StartAsync();

        minigameCanvas.gameObject.SetActive(true);

        /* EndGame Button */
        endGameButton.onClick.RemoveAllListeners();
        endGameButton.onClick.AddListener(EndGame);
    }

    private void EndGame()
    {
        minigameCanvas.gameObject.SetActive(false);
    }

    private async Task StartAsync()
    {
        await TransitionManager.Instance.Transition(PanelTag.COUNT_CHANGE_MINIGAME, false);


        /* Questionnaire */
        QuestionnaireManager.Instance.OnCorrectAsnwerSelected = null;
        // Nulling first drops handlers left from an earlier start, so ShowPerfectMessage fires
        // once per correct answer.
        QuestionnaireManager.Instance.OnCorrectAsnwerSelected += ShowPerfectMessage;

        StartQuestion();

        isStarting = false;
    }


    private Product GetRandomProduct() {
        // Unused indices in this pass. With 3 products and used {2, 0}, only 1 remains; the call
        // after that clears the list, so a product may repeat back to back.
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

    private MoneyBreakdown GetRandomMoneyBreakDown(Product product)
    {
        int randomIndex = Random.Range(0, product.ChangeMinigameMoneyBreakdown.Length);

        return product.ChangeMinigameMoneyBreakdown[randomIndex];
    }

    private void ShowProduct(Product product)
    {
        productTitleText.text = product.Title;
        productImage.sprite = product.Image;
        costText.text = product.Cost.ToString("F2") + "€";
    }


    private float GetRandomFloat(float min, float max)
{
    float value = Random.Range(min, max);
    return RoundToNearestFiveCents(value);
}

private float RoundToNearestFiveCents(float value)
{
    // Counts five-cent steps: 3.27 gives 65.4, which rounds to 65 and divides back to 3.25.
    return Mathf.Round(value * 20f) / 20f;
}

/// <summary>
/// creates the questions with randomized wrong options
/// </summary>
private void CreateChangeQuestion()
{
    // A 10.00 payment for a 7.48 product gives 2.52, which snaps to 2.50.
    float correctChange = RoundToNearestFiveCents(currentPayment.TotalValueInEuros - currentProduct.Cost);
    correctChangeInEuro = correctChange;
    List<float> options = new List<float>();
    options.Add(correctChange); // add the correct answer to list first

    // Passes repeat until four options exist. A candidate is kept only if it is positive and at
    // least a cent away from every option so far.
    while (options.Count < 4)  // 4 Possible options
    {
        // Generate wrong answers with different strategies
        float wrong1 = RoundToNearestFiveCents(correctChange + GetRandomFloat(0.5f, 5f));  // Higher amount
        float wrong2 = RoundToNearestFiveCents(correctChange - GetRandomFloat(0.5f, Mathf.Min(correctChange, 3f)));  // Lower amount
        float wrong3 = GetRandomFloat(0.1f, 10);  // Completely random amount

        foreach (float wrong in new[] { wrong1, wrong2, wrong3 })
        {
            if (options.Count >= 4)
            {
                break;
            }
            
            if (wrong > 0 && !options.Any(x => Mathf.Abs(x - wrong) < 0.01f))
                options.Add(wrong);
        }

        
    }

    // Shuffle all options
    options = options.OrderBy(x => Random.value).ToList();

    // Find the new index of the correct answer
     int newCorrectIndex = options.FindIndex(x => Mathf.Abs(x - correctChange) < 0.01f);

    // Convert to string labels
    string[] answers = options.Select(x => x.ToString("F2") + "€").ToArray();

    // The correct value's position after the shuffle, found with the same tolerance; options are
    // distinct, so the match is unique.
    CreateQuestionInfo info = new CreateQuestionInfo
    {
        questionText = "What is the correct change for this purchase?",
        answers = answers,
        correctAnswerIndex = newCorrectIndex
    };

    QuestionnaireManager.Instance.CreateQuestion(info);
}


    /// <summary>
    /// Order matters: the payment is drawn from the chosen product, and CreateChangeQuestion reads
    /// both.
    /// </summary>
    public void StartQuestion()
    {
        currentProduct = GetRandomProduct();
        ShowProduct(currentProduct);
        currentPayment = GetRandomMoneyBreakDown(currentProduct);

        ShowMoneyInfo info = new ShowMoneyInfo(Position.DROPZONE, currentPayment);
        MoneyGameobjectManager.Instance.ShowMoney(info);

        CreateChangeQuestion();
    }

    private void ShowPerfectMessage()
    {
        Popup.PopupCreateInfo info = Popup.PopupManager.GetCongratulationsInfo();
        info.RightButtonCreateInfo.OnClickAction = () => {
            StartQuestion();
        };

        Popup.PopupManager.ShowPopup(info);
        // Results are recorded when the popup opens, not when its button is pressed.
        OnGameEnd();
    }

    private void OnGameEnd()
    {
        AudioManager.PlayAudio(AudioTag.PERFECT);

        // Each correct answer counts as score 1, and correctChangeInEuro goes to analytics.
        Player.Stats.AddEvaluation(PaymentEvents.Type.COUNT_CHANGE_MINIGAME, 1);
        Achievements.AchievementManager.Instance.CheckAchievements();
        Analytics.AnalyticsManager.SendAnalytics(PaymentEvents.Type.COUNT_CHANGE_MINIGAME, 1, correctChangeInEuro);
        SaveManager.SaveGame();
    }
}

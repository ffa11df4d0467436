/*
 * Shows a multiple-choice question on a fixed set of buttons and reports a correct answer through
 * a callback. CreateQuestion stores the question, resets the selection state and fills one button
 * per answer, hiding the rest. Clicking an answer highlights it, and clicking the same answer
 * again confirms it, colouring a right choice green or a wrong one red. A right confirmation locks
 * the question and invokes OnCorrectAsnwerSelected. A wrong one leaves the player free to choose
 * again. The single instance is reached through the static Instance property.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using AldaRio.General;


public class QuestionnaireManager : MonoBehaviour
{
    [Header("UI References")]
    public TextMeshProUGUI questionText;
    /// <summary>
    /// answerTexts must run parallel to answerButtons: index i in both belongs to the same answer.
    /// </summary>
    public Button[] answerButtons;
    public TextMeshProUGUI[] answerTexts;
    
    [Header("Current Question")]
    public CreateQuestionInfo currentQuestion;
    private bool questionAnswered = false;
    /// <summary>
    /// Set only after a correct confirmation; once set, clicks are ignored until the next
    /// CreateQuestion.
    /// </summary>
    private bool questionConfirmed = false;

    [Header("Colors")]
    public Color normalColor = Color.white;
    public Color selectedColor = Color.yellow;
    public Color correctColor = Color.green;
    public Color incorrectColor = Color.red;

    /// <summary>
    /// -1 means no selection, so the first click can never count as a confirmation.
    /// </summary>
    private int selectedAnswerIndex = -1;

    /// <summary>
    /// Invoked once per question, when the correct answer is confirmed; callers replace or add
    /// handlers directly.
    /// </summary>
    public System.Action OnCorrectAsnwerSelected;
    
    private static QuestionnaireManager instance;
    public static QuestionnaireManager Instance { get => instance; }

    void Awake()
    {
        // The last instance to wake becomes Instance.
        instance = this;
    }
    
    void Start()
    {
        // Directly wire button clicks to SelectAnswer
        for (int i = 0; i < answerButtons.Length; i++)
        {
            // A copy per iteration, so each lambda keeps its own index instead of the final loop
            // value.
            int index = i; // Important for closure
            answerButtons[i].onClick.AddListener(() => SelectAnswer(index));
        }
    }

    public void CreateQuestion(CreateQuestionInfo questionInfo)
    {
        currentQuestion = questionInfo;
        ResetQuestionState();
        DisplayQuestion();
    }

    void DisplayQuestion()
    {
        // Display question text
        questionText.text = currentQuestion.questionText;

        // Update answer buttons and text dynamically
        for (int i = 0; i < answerButtons.Length; i++)
        {
            // Buttons beyond the answer count are hidden, so they cannot be selected.
            if (i < currentQuestion.answers.Length)  // Ensure valid answers
            {
                answerButtons[i].gameObject.SetActive(true);
                answerTexts[i].text = currentQuestion.answers[i];

                // Ensure button starts in normal color
                ColorBlock colorBlock = answerButtons[i].colors;
                colorBlock.normalColor = normalColor;
                colorBlock.highlightedColor = normalColor;
                colorBlock.selectedColor = normalColor;
                answerButtons[i].colors = colorBlock;
                answerTexts[i].color = Color.white; // Ensure text is white
            }
            else
            {
                answerButtons[i].gameObject.SetActive(false); // Hide unused buttons
            }
        }
    }

    void SelectAnswer(int answerIndex)
    {
        if (questionConfirmed) return; // Can't change a right answer after confirmation

        // A second click on the current selection confirms it; a click on another answer only
        // moves the highlight.
        if (selectedAnswerIndex == answerIndex && questionAnswered)
        {
            ConfirmAnswer();
            return;
        }

        selectedAnswerIndex = answerIndex;
        questionAnswered = true;

        // Highlight selected answer
        for (int i = 0; i < answerButtons.Length; i++)
        {
            // Hidden buttons are skipped; only visible ones are reset before the new selection is
            // highlighted.
            if (answerButtons[i].gameObject.activeSelf)
            {
                ColorBlock colorBlock = answerButtons[i].colors;
                colorBlock.normalColor = normalColor;
                colorBlock.highlightedColor = normalColor;
                colorBlock.selectedColor = normalColor;
                answerButtons[i].colors = colorBlock;
                answerTexts[i].color = Color.white;
            }
        }

        ColorBlock selectedBlock = answerButtons[answerIndex].colors;
        selectedBlock.normalColor = selectedColor;
        selectedBlock.highlightedColor = selectedColor;
        selectedBlock.selectedColor = selectedColor;
        answerButtons[answerIndex].colors = selectedBlock;
        answerTexts[answerIndex].color = Color.black;
    }

    void ConfirmAnswer()
    {
        if (!questionAnswered || questionConfirmed) return; // Ensure valid confirmation

        // Display correct and incorrect answers
        for (int i = 0; i < answerButtons.Length; i++)
        {
            ColorBlock colorBlock = answerButtons[i].colors;
            
            // The correct answer is coloured only if it was the one chosen; after a wrong pick it
            // stays in the normal colour.
            if (i == currentQuestion.correctAnswerIndex && selectedAnswerIndex == currentQuestion.correctAnswerIndex) // Mark correct selection in green
            {
                colorBlock.normalColor = correctColor;
                colorBlock.highlightedColor = correctColor;
                colorBlock.selectedColor = correctColor;
                answerTexts[i].color = Color.black;
            }
            else if (i == selectedAnswerIndex) // Mark wrong selection in red
            {
                colorBlock.normalColor = incorrectColor;
                colorBlock.highlightedColor = incorrectColor;
                colorBlock.selectedColor = incorrectColor;
                answerTexts[i].color = Color.black;
            }
            else
            {
                colorBlock.normalColor = normalColor;
                colorBlock.highlightedColor = normalColor;
                colorBlock.selectedColor = normalColor;
                answerTexts[i].color = Color.white;
            }

            answerButtons[i].colors = colorBlock;
        }

        // Only a right answer is final; after a wrong one the player may pick again.
        if(selectedAnswerIndex == currentQuestion.correctAnswerIndex)
        {
            questionConfirmed = true;
            OnCorrectAsnwerSelected?.Invoke();
        }
    }

    /// <summary>
    /// Runs before DisplayQuestion, so a new question starts unselected and unlocked.
    /// </summary>
    void ResetQuestionState()
    {
        selectedAnswerIndex = -1;
        questionAnswered = false;
        questionConfirmed = false;

        // Enable buttons for new question
        for (int i = 0; i < answerButtons.Length; i++)
        {
            answerButtons[i].interactable = true;
        }
    }
}

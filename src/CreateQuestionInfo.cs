/// <summary>
/// Question text, its answer choices and the index of the correct answer.
/// </summary>
public struct CreateQuestionInfo
{
    public string questionText;
    public string[] answers;
    public int correctAnswerIndex;
}

/*
 * Slides each configured panel between its on-screen and off-screen anchored positions. One
 * frame-driven mover eases a RectTransform over animationDuration; show and hide start every move
 * at once and await them all, while the sequential show awaits each panel in turn. IsShown starts
 * true and changes only after the moves finish.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class PanelController : MonoBehaviour
{
  [SerializeField]
  private PanelData[] panels;

  [SerializeField]
  private float animationDuration = 0.5f;

  [SerializeField]
  private Canvas canvas;

  public bool IsShown { get; private set; }

  private void Awake()
  {
    IsShown = true;
  }

  private async Task MovePanel(RectTransform target, Vector3 position)
  {
    Vector3 startPosition = target.anchoredPosition;

    float elapsedTime = 0f;
    // Advances by frame time and yields once per frame; with 0.5 s duration, 0.25 s elapsed gives
    // t 0.5, which SmoothStep keeps at the midpoint. A zero duration skips the loop.
    while (elapsedTime < animationDuration)
    {
      elapsedTime += Time.deltaTime;
      float t = elapsedTime / animationDuration;
      t = Mathf.SmoothStep(0f, 1f, t);
      target.anchoredPosition = Vector3.Lerp(startPosition, position, t);
      await Task.Yield();
    }

    // Ensures the exact end position, including when the loop never ran.
    target.anchoredPosition = position;
  }

  private Vector3 GetTargetPosition(PanelData panelData, bool isMoveOnScreen)
  {
    if (isMoveOnScreen)
    {
      return panelData.OnScreenPosition;
    }
    return panelData.OffScreenPosition;
  }

  public async Task ShowPanel()
  {
    List<Task> moveTasks = new List<Task>();

    for (int i = 0; i < panels.Length; i++)
    {
      Vector3 targetPosition = GetTargetPosition(panels[i], true);
      moveTasks.Add(MovePanel(panels[i].Target, targetPosition));
    }

    await Task.WhenAll(moveTasks);

    IsShown = true;
  }

  public async Task ShowPanelSequentialy(int delay)
  {
    for (int i = 0; i < panels.Length; i++)
    {
      Vector3 targetPosition = GetTargetPosition(panels[i], true);
      await MovePanel(panels[i].Target, targetPosition);
      // The delay is in milliseconds and follows every panel, the last included, so the task ends
      // one delay after the final move.
      await Task.Delay(delay);
    }

    IsShown = true;
  }

  public async Task HidePanel()
  {
    List<Task> moveTasks = new List<Task>();

    for (int i = 0; i < panels.Length; i++)
    {
      Vector3 targetPosition = GetTargetPosition(panels[i], false);
      moveTasks.Add(MovePanel(panels[i].Target, targetPosition));
    }

    await Task.WhenAll(moveTasks);

    IsShown = false;
  }

  [System.Serializable]
  private struct PanelData
  {
    public RectTransform Target;
    public Vector3 OnScreenPosition;
    public Vector3 OffScreenPosition;
  }
}

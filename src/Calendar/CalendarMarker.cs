/*
 * Moves the calendar marker, either instantly or as an animated walk through a list of positions,
 * one hop at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Calendar
{
  public class CalendarMarker : MonoBehaviour
  {

    private const float LERP_DURATION = .5f;

    /// <summary>
    /// Moves linearly from the current position over about half a second, one step per yielded
    /// frame, then snaps exactly to the target. Three targets therefore take roughly 1.5 seconds.
    /// </summary>
    private async Task MoveAsync(Vector3 target)
    {
      Vector3 start = transform.position;
      float duration = 0;
      while (duration < LERP_DURATION)
      {
        transform.position = Vector3.Lerp(start, target, duration / LERP_DURATION);
        duration += Time.deltaTime;
        await Task.Yield();
      }
      transform.position = target;
    }

    public async Task MoveMarkerAsync(List<Vector3> calendarDays)
    {
      for (int i = 0; i < calendarDays.Count; i++)
      {
        await MoveAsync(calendarDays[i]);
      }
    }

    public void Move(Vector3 target)
    {
      transform.position = target;
    }
  }
}

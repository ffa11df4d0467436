using System;
using System.Collections.Generic;
using PaymentEvents;
using UnityEngine;

namespace Calendar
{
  public class MonthGenerator
  {
    private static readonly string[] WEEKDAYS = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };

    private Event_Library eventLibrary;

    public MonthGenerator(Event_Library eventLibrary)
    {
      this.eventLibrary = eventLibrary;
    }

    /// <summary>
    /// Days are named on from the weekday after previousDay and numbered 1..numberOfDays. Each
    /// obligatory and optional event lands once on its own random day, never the first (the
    /// marker starts there) nor the last (the month ends there).
    /// </summary>
    public Month GenerateMonth(int numberOfDays, Day previousDay, int monthCount)
    {
      int weekday = (Array.IndexOf(WEEKDAYS, previousDay.Name) + 1) % WEEKDAYS.Length;
      Day[] days = new Day[numberOfDays];
      List<int> freeDays = new List<int>();
      for (int i = 0; i < numberOfDays; i++)
      {
        days[i] = new Day
        {
          Name = WEEKDAYS[(weekday + i) % WEEKDAYS.Length],
          DayOfTheMonth = i + 1,
          PaymentEventType = PaymentEvents.Type.NO_EVENT
        };
        if (i > 0 && i < numberOfDays - 1)
        {
          freeDays.Add(i);
        }
      }

      List<PaymentEvent> events = new List<PaymentEvent>(eventLibrary.ObligatoryEvents);
      events.AddRange(eventLibrary.OptionalEvents);
      foreach (PaymentEvent paymentEvent in events)
      {
        if (freeDays.Count == 0)
        {
          break;
        }
        int pick = UnityEngine.Random.Range(0, freeDays.Count);
        days[freeDays[pick]].PaymentEventType = paymentEvent.Type;
        freeDays.RemoveAt(pick);
      }

      return new Month
      {
        Days = days,
        MonthCount = monthCount
      };
    }
  }
}

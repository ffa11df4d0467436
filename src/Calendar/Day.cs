using System;

namespace Calendar
{
  [Serializable]
  public class Day
  {
    // The weekday, "Monday" to "Sunday".
    public string Name;
    public int DayOfTheMonth;
    public PaymentEvents.Type PaymentEventType;
  }
}

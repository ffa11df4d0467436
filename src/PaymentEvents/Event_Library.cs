/*
 * A ScriptableObject asset holding the optional and obligatory payment events, looked up by event
 * type.
 */
using UnityEngine;
namespace PaymentEvents
{
  [CreateAssetMenu]
  public class Event_Library : ScriptableObject
  {
    public PaymentEvent[] OptionalEvents;
    public PaymentEvent[] ObligatoryEvents;

    /// <summary>
    /// Obligatory events are searched first, so a type present in both lists returns the obligatory
    /// entry. No match returns a new placeholder whose type is NO_EVENT.
    /// </summary>
    public PaymentEvent GetEventByType(Type type)
    {
      foreach (var paymentEvent in ObligatoryEvents)
      {
        if (paymentEvent.Type == type)
          return paymentEvent;
      }

      foreach (var paymentEvent in OptionalEvents)
      {
        if (paymentEvent.Type == type)
          return paymentEvent;
      }

      return new PaymentEvent
      {
        Type = Type.NO_EVENT,
        Name = "No Event Found",
        Description = "No matching event type found.",
        AverageCostInCents = 0,
        IsCostRandomized = false,
        IsEventOptional = false
      };
    }
  }
}

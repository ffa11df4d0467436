/*
 * One recorded action: a payment event type and an integer evaluation.
 */
namespace Statistics
{
    public class Action
    {
        public PaymentEvents.Type Type;
        public int Evaluation;
    }
}

/*
 * Records scores for payment events, one EventEvaluation per PaymentEvents.Type. AddEvaluation
 * wraps a type and score in an Action record and routes it through GetEvaluation to the matching
 * field. Each EventEvaluation appends the actions it accepts and keeps a running total, ignoring
 * actions whose type differs from its own. The other public fields are plain counters that this
 * code does not update.
 */
using System.Collections.Generic;
using Prime31.MessageKitLite;
using UnityEngine;

namespace Statistics
{
    public class Stats
    {
        // General Game Stats
        public int PerfectPayments;
        
        // Economic Progress
        public float TotalSpendingsInEuro;
        public int TotalSavingsPerMonth;
        
        // Event Stats
        public EventEvaluation CountMoneyEvaluation   = new EventEvaluation(PaymentEvents.Type.COUNT_MONEY_MINIGAME);
        /// <summary>
        /// Each field is built with the type its GetEvaluation case returns it for. If the two
        /// differ, AddAction drops the score without an error.
        /// </summary>
        public EventEvaluation PayMinigameEvaluation   = new EventEvaluation(PaymentEvents.Type.PAY_MINIGAME);
        public EventEvaluation CountChangeEvaluation = new EventEvaluation(PaymentEvents.Type.COUNT_CHANGE_MINIGAME);
        public EventEvaluation PayElectricityEvaluation  = new EventEvaluation(PaymentEvents.Type.PAY_ELECTRICITY);
        public EventEvaluation PayWaterEvaluation = new EventEvaluation(PaymentEvents.Type.PAY_WATER);
        public EventEvaluation PayInternetEvaluation = new EventEvaluation(PaymentEvents.Type.PAY_INTERNET);
        public EventEvaluation PayRentEvaluation = new EventEvaluation(PaymentEvents.Type.PAY_RENT);
        public EventEvaluation DinnerEvaluation = new EventEvaluation(PaymentEvents.Type.DINNER_EVENT);
        public EventEvaluation FoodOrderEvaluation = new EventEvaluation(PaymentEvents.Type.FOOD_ORDER_EVENT);
        public EventEvaluation ShoppingEvaluation = new EventEvaluation(PaymentEvents.Type.SHOPPING_EVENT);
        public EventEvaluation TravelEvaluation = new EventEvaluation(PaymentEvents.Type.TRAVEL_EVENT);

        /// <summary>
        /// Example: AddEvaluation(PAY_RENT, 3) appends an Action with Evaluation 3 to
        /// PayRentEvaluation and raises its TotalScore by 3. A type with no case in GetEvaluation
        /// returns null, and the next line then throws NullReferenceException.
        /// </summary>
        public void AddEvaluation(PaymentEvents.Type type, int score)
        {
            Action newAction = new Action();
            newAction.Type = type;
            newAction.Evaluation = score;
            
            EventEvaluation targetEvaluation = GetEvaluation(type);
            targetEvaluation.AddAction(newAction);
        }

        /// <summary>
        /// Maps each listed type to its field one to one; any other value falls to the default and
        /// returns null.
        /// </summary>
        private EventEvaluation GetEvaluation(PaymentEvents.Type type)
        {
            switch (type)
            {
                case PaymentEvents.Type.COUNT_MONEY_MINIGAME:
                    return CountMoneyEvaluation;

                case PaymentEvents.Type.PAY_MINIGAME:
                    return PayMinigameEvaluation;

                case PaymentEvents.Type.COUNT_CHANGE_MINIGAME:
                    return CountChangeEvaluation;

                case PaymentEvents.Type.PAY_ELECTRICITY:
                    return PayElectricityEvaluation;

                case PaymentEvents.Type.PAY_WATER:
                    return PayWaterEvaluation;

                case PaymentEvents.Type.PAY_INTERNET:
                    return PayInternetEvaluation;

                case PaymentEvents.Type.PAY_RENT:
                    return PayRentEvaluation;

                case PaymentEvents.Type.DINNER_EVENT:
                    return DinnerEvaluation;

                case PaymentEvents.Type.FOOD_ORDER_EVENT:
                    return FoodOrderEvaluation;

                case PaymentEvents.Type.SHOPPING_EVENT:
                    return ShoppingEvaluation;

                case PaymentEvents.Type.TRAVEL_EVENT:
                    return TravelEvaluation;

                default:
                    return null;
            }
        }
    }
    
    public class EventEvaluation
    {
        /// <summary>
        /// Exposes the internal list itself, not a copy.
        /// </summary>
        public List<Action> Actions  => actions;
        public int TotalScore => totalScore;
        /// <summary>
        /// Equals the number of AddAction calls this evaluation has accepted.
        /// </summary>
        public int Attempts => actions.Count;
        
        private PaymentEvents.Type type;
        /// <summary>
        /// Marked so Json.NET serializes this private field.
        /// </summary>
        [Newtonsoft.Json.JsonProperty] private int totalScore;
        
        private List<Action> actions = new List<Action>();

        public EventEvaluation(PaymentEvents.Type actionType)
        {
            type = actionType;
        }
        
        public void AddAction(Action action)
        {
            // Actions of another type are ignored without an error, so a mismatched field in Stats
            // loses scores quietly.
            if (action.Type == type)
            {
                actions.Add(action);
                // The total is kept as a running sum instead of being recomputed from the list
                // when read.
                totalScore += action.Evaluation;
            }
        }
    }
}

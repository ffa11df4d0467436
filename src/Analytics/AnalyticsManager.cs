/*
 * Sends one analytics record for the current Player.ID; success is ignored, and a failure only
 * logs its error code.
 */
using Omega.Rest;
using UnityEngine;

namespace Analytics
{
    public static class AnalyticsManager
    {
        public static void SendAnalytics(PaymentEvents.Type type, int score, float value)
        {
            RestManager.SendAnalytics(Player.ID, type, score, value, null, (error) =>
            {
                Debug.LogWarning("Analytics not sent: " + error.Code);
            });
        }
    }
}

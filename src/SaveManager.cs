/*
 * Builds a Save from the current calendar, wallet, achievements and stats, keeps it in the static
 * Save field and sends it for Player.ID through the REST service.
 */
using Analytics;
using Calendar;
using Money;
using Newtonsoft.Json;
using Omega.Rest;
using System.Collections.Generic;
using UnityEngine;

public static class SaveManager
{
    public static Save Save;

    public static void SaveGame()
    {
        // Without a CalendarManager, the previous save's month and day are kept, or null and 0
        // when there is none.
        Month month = Save == null ? null : Save.Month;
        int day = Save == null ? 0 : Save.CurrentDay;

        if(CalendarManager.Instance != null)
        {
            month = CalendarManager.Instance.CurrentMonth;
            day = CalendarManager.Instance.CurrentDayOfMonth;
        }

        var breakdown = Player.GetMoneyBreakdown();
        string serializableBreakdown = breakdown == null ? "" : breakdown.ToJson();

        // Copied, so later changes to Player.AchievementNames do not alter this snapshot.
        List<string> achievements = new List<string>(Player.AchievementNames);

        Statistics.Stats stats = Player.Stats;
        Save = new Save(month, day, serializableBreakdown, achievements, stats);

        Debug.Log("Identifier: " + Player.ID);
        RestManager.SendSave(Player.ID, Save,
        () =>
        {
            Debug.Log("Save completed");
        },
        (error) =>
        {
            Debug.Log(error.Code);
        });
    }
}

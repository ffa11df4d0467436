/*
 * One snapshot of progress: calendar month and day, the wallet breakdown as a JSON string,
 * achievement names and statistics.
 */
using System.Collections.Generic;
using Calendar;

public class Save
{
    public Month Month;
    
    public int CurrentDay;
    
    public string SerializableMoneyBreakdown;
    
    public List<string> Achievements;
    
    public Statistics.Stats Stats;
    
    /// <summary>
    /// Newtonsoft.Json uses this constructor when deserializing, matching parameters to fields by
    /// name.
    /// </summary>
    public Save(Month month, int currentDay, string serializableMoneyBreakdown, List<string> achievements, Statistics.Stats stats)
    {
        this.Month = month;
        this.CurrentDay = currentDay;
        this.SerializableMoneyBreakdown = serializableMoneyBreakdown;
        this.Achievements = achievements;
        this.Stats = stats;
    }
}

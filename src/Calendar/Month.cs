/*
 * A month's days in order; FirstDay and LastDay are left out of JSON.
 */
using System;
using Newtonsoft.Json;

namespace Calendar
{
  [Serializable]
  public class Month
  {
    public Day[] Days;
    public int MonthCount;

    [JsonIgnore]
    public Day FirstDay { get { return Days[0]; } }

    [JsonIgnore]
    public Day LastDay { get { return Days[Days.Length - 1]; } }
  }
}

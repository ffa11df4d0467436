/*
 * Runs the month-by-month calendar loop. It builds a new month or loads a saved one, lays its days
 * onto a fixed grid of day containers and walks a marker forward until it reaches a day that has a
 * payment event. A new month starts with a fresh economics record and a salary popup, whose button
 * starts progression. Each event day shows a popup whose Start button launches the event through
 * its day container. When PaymentEventManager raises OnGameEnd, the calendar panel returns and
 * progression resumes. Reaching the end of the month shows an economics popup that generates the
 * next month. currentMonth, currentDayOfMonth, monthCount and isFirstMonth are shared by every
 * step.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AldaRio.General;
using PaymentEvents;
using Popup;
using UnityEngine;

namespace Calendar
{
  public class CalendarManager : MonoBehaviour
  {
    [SerializeField] private Event_Library eventLibrary;

    private MonthGenerator monthGenerator;
    private Month currentMonth;

    [SerializeField] private DayContainer[] dayContainers;
    [SerializeField] private CalendarMarker calendarMarker;
    /// <summary>
    /// Zero-based index into currentMonth.Days, and also the offset from the first day's grid
    /// column, so the current day's container is that column plus this value.
    /// </summary>
    private int currentDayOfMonth;
    /// <summary>
    /// Makes ProgressToNextEvent return at once while a move is running, so a second trigger can't
    /// advance the days twice.
    /// </summary>
    private bool isMarkerMoving;

    /// <summary>
    /// Passed to the month generator, incremented after each generated month and replaced by the
    /// saved month's count on load.
    /// </summary>
    private int monthCount;

    private static CalendarManager instance;

    public Month CurrentMonth {get{return currentMonth;}}
    public int CurrentDayOfMonth {get {return currentDayOfMonth;}}
    public static CalendarManager Instance
    {
      get
      {
        return instance;
      }
    }

    private void Awake()
    {
      Initialize();
    }
    
    /// <summary>
    /// A loaded game resumes by progressing once the calendar panel is shown. A new game waits
    /// instead for the salary popup's button, which GenerateNewMonth sets up.
    /// </summary>
    private async void Start()
    {
      bool isGameLoaded = false;
      if (IsSaveValid()) {
        LoadSavedMonth(SaveManager.Save);
        isGameLoaded = true;
      } else {
        GenerateNewMonth();
      }
      
      await TransitionManager.Instance.Transition(PanelTag.CALENDAR, false);
      if (isGameLoaded) {
        ProgressToNextEvent();
      }
    }

    private void Initialize()
    {
      instance = this;
      // The subscription happens in Awake, so every ended payment event brings the player back
      // here. PaymentEventManager.Instance looks the object up if its own Awake hasn't run.
      PaymentEventManager.Instance.OnGameEnd += OnEventEnd;
    }

    private async void OnEventEnd()
    {
      await TransitionManager.Instance.Transition(PanelTag.CALENDAR, false);

      ProgressToNextEvent();
    }

    private async void OpenCalendar()
    {
      await TransitionManager.Instance.Transition(PanelTag.CALENDAR, false);
    }

    /// <summary>
    /// Only the very first generated month uses the fixed seed day. The flag is cleared by
    /// generating that month, or by loading a save whose current day is past index 0.
    /// </summary>
    private bool isFirstMonth = true;
    private void GenerateNewMonth()
    {
      monthGenerator = new MonthGenerator(eventLibrary);
      Day firstDay;
      int numberOfDays = 0;
      
      if (isFirstMonth)
      {
        firstDay = new Day()
        {
          Name = "Sunday",
          DayOfTheMonth = 30
        };
        isFirstMonth = false;
        numberOfDays = 31;
      }
      else
      {
        // Later months start from the previous month's last day and alternate in length: a 31-day
        // month is followed by 30 days, and any other length is followed by 31.
        firstDay = currentMonth.LastDay;
        if (currentMonth.Days.Length == 31)
        {
          numberOfDays = 30;
        }
        else
        {
          numberOfDays = 31;
        }
      }

      currentMonth = monthGenerator.GenerateMonth(numberOfDays, firstDay, monthCount);
      monthCount++;
      // ShowMonth must fill the containers before the marker is placed, and OnMonthStart comes
      // last because its popup is what resumes progression.
      ShowMonth(currentMonth);
      SetMarkerAtStart();
      OnMonthStart();
    }

    private void OnMonthStart()
    {
      // Gives each month a fresh economics record before the salary is added.
      Player.LastMonthEconomics = new MonthEconomics();
      GiveSalary();
    }

    private void GiveSalary()
    {
      // Builds a random money breakdown worth 800 and adds it to the player's current breakdown.
      Money.MoneyBreakdown salary = Money.MoneyManager.Instance.GenerateRandomBreakdown(800, false);

      Player.ChangeMoneyBreakdown(Player.GetMoneyBreakdown() + salary);
      PopupCreateInfo popupInfo = PopupManager.GetMonthStartInfo();
      popupInfo.RightButtonCreateInfo.OnClickAction = () =>
      {
        ProgressToNextEvent();
      };
      PopupManager.ShowPopup(popupInfo);
    }

    private void OnMonthEnd()
    {
      PopupCreateInfo popupCreateInfo = PopupManager.GetMonthEconomicsInfo();
      popupCreateInfo.RightButtonCreateInfo.OnClickAction = () =>
      {
        GenerateNewMonth();
      };
      PopupManager.ShowPopup(popupCreateInfo);
    }

    private void SetMarkerAtStart()
    {
      // Puts the marker back to day index 0, in the column of the first day's weekday.
      currentDayOfMonth = 0;
      string calendarFirstDayName = currentMonth.FirstDay.Name;
      int dayContainerIndex = GetContainerIndexForDayName(calendarFirstDayName);
      Vector3 position = dayContainers[dayContainerIndex].transform.position;
      calendarMarker.Move(position);
      dayContainers[dayContainerIndex].SetAsCurrentDay();
    }

    /// <summary>
    /// Hides every container, then places day i at the container numbered first-day column plus i.
    /// Example: a month starting on "Wednesday" (column 2) puts its day 0 at container 2 and its
    /// day 10 at container 12. Days that would fall past the end of the grid are not shown.
    /// </summary>
    private void ShowMonth(Month month)
    {
      for (int i = 0; i < dayContainers.Length; i++)
      {
        dayContainers[i].DayOutOfMonth();
      }

      string firstDay = month.FirstDay.Name;
      int dayContainerIndex = GetContainerIndexForDayName(firstDay);

      for (int index = 0; index < month.Days.Length; index++)
      {
        int containerIndex = dayContainerIndex + index;
        if (containerIndex < dayContainers.Length)
        {
          dayContainers[containerIndex].gameObject.SetActive(true);
          // A day type with no matching event still yields a placeholder event, never null.
          PaymentEvent paymentEvent = eventLibrary.GetEventByType(month.Days[index].PaymentEventType);
          dayContainers[containerIndex].SetDay(month.Days[index], paymentEvent);
        }
      }
    }

    /// <summary>
    /// Valid only when a save exists and it holds a month.
    /// </summary>
    private bool IsSaveValid()
    {
      Save save = SaveManager.Save;
      if (save == null || save.Month == null)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Restores the saved month, day, marker position and day states without generating anything or
    /// paying a salary.
    /// </summary>
    public void LoadSavedMonth(Save saveData)
    {

      currentMonth = saveData.Month;
      ShowMonth(currentMonth);
      
      currentDayOfMonth = saveData.CurrentDay;
      
      SetMarkerToCurrentDay();
      UpdateAllDayStates();
      if (currentDayOfMonth > 0)
      {
        isFirstMonth = false;
      }
      // The saved month's count is used as it stands, with no increment.
      monthCount = saveData.Month.MonthCount;
    }
    
    /// <summary>
    /// Only moves the marker. UpdateAllDayStates marks the container as the current day.
    /// </summary>
    private void SetMarkerToCurrentDay()
    {
      string firstDay = currentMonth.FirstDay.Name;
      int dayContainerIndex = GetContainerIndexForDayName(firstDay) + currentDayOfMonth;
      
      if (dayContainerIndex < dayContainers.Length)
      {
        Vector3 position = dayContainers[dayContainerIndex].transform.position;
        calendarMarker.Move(position);
      }
    }
    
    /// <summary>
    /// Same marking as UpdateDayStates, but it checks grid bounds and opens no event popup. The
    /// saved day's event is therefore not offered again, and Start then advances past it.
    /// </summary>
    private void UpdateAllDayStates()
    {
      string firstDay = currentMonth.FirstDay.Name;
      int firstContainerIndex = GetContainerIndexForDayName(firstDay);
      
      for (int index = 0; index < currentDayOfMonth; index++)
      {
        int containerIndex = firstContainerIndex + index;
        if (containerIndex < dayContainers.Length)
        {
          dayContainers[containerIndex].DayPassed();
        }
      }
      
      int currentContainerIndex = firstContainerIndex + currentDayOfMonth;
      if (currentContainerIndex < dayContainers.Length)
      {
        dayContainers[currentContainerIndex].SetAsCurrentDay();
      }
    }

    /// <summary>
    /// Maps a weekday name to its grid column, from Monday = 0 to Sunday = 6. Any other name also
    /// falls back to column 0.
    /// </summary>
    private int GetContainerIndexForDayName(string dayName)
    {
      switch (dayName)
      {
        case "Monday":
          return 0;
        case "Tuesday":
          return 1;
        case "Wednesday":
          return 2;
        case "Thursday":
          return 3;
        case "Friday":
          return 4;
        case "Saturday":
          return 5;
        case "Sunday":
          return 6;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Advances one day at a time, collecting each day's container position, and stops at the first
    /// day with an event or at the last day. Example: from day 3, if days 4 and 5 have no event and
    /// day 6 has one, three positions are collected and the current day becomes 6. Unlike
    /// ShowMonth, this indexes the grid without a bounds check.
    /// </summary>
    private async Task ProgressToNextEvent()
    {
      if (isMarkerMoving)
      {
        return;
      }
      isMarkerMoving = true;
      List<Vector3> targets = new List<Vector3>();
      string firstDay = currentMonth.FirstDay.Name;
      int dayContainerIndex = GetContainerIndexForDayName(firstDay);
      // The loop stops at the last index, so currentDayOfMonth never passes Days.Length - 1.
      while (currentDayOfMonth < currentMonth.Days.Length - 1)
      {
        currentDayOfMonth++;
        int dayIndex = dayContainerIndex + currentDayOfMonth;
        targets.Add(dayContainers[dayIndex].transform.position);

        if (currentMonth.Days[currentDayOfMonth].PaymentEventType != Type.NO_EVENT)
        {
          break;
        }
      }

      // With no steps taken (already on the last day), the marker does not move and no event popup
      // opens.
      if (targets.Count > 0)
      {
        await calendarMarker.MoveMarkerAsync(targets);
        UpdateDayStates();
      }

      // The flag is cleared before OnMonthEnd, so the next month's progression isn't blocked.
      isMarkerMoving = false;
      // The month ends on arriving at its last day, or, when that day has an event, on the call
      // made once the event has ended or been skipped, which takes no step.
      if (currentDayOfMonth >= currentMonth.Days.Length - 1 && (targets.Count == 0 || currentMonth.Days[currentDayOfMonth].PaymentEventType == Type.NO_EVENT))
      {
        OnMonthEnd();
      }
    }

    /// <summary>
    /// Marks every earlier day as passed and the current day as current, then offers the current
    /// day's event if it has one.
    /// </summary>
    private void UpdateDayStates()
    {
      string firstDay = currentMonth.FirstDay.Name;
      int dayContainerIndex = GetContainerIndexForDayName(firstDay);

      for (int index = 0; index < currentDayOfMonth; index++)
      {
        int containerIndex = dayContainerIndex + index;
        dayContainers[containerIndex].DayPassed();
      }

      int currentContainerIndex = dayContainerIndex + currentDayOfMonth;

      dayContainers[currentContainerIndex].SetAsCurrentDay();
      Type currentEvent = currentMonth.Days[currentDayOfMonth].PaymentEventType;
      if (currentEvent == Type.NO_EVENT)
      {
        return;
      }

      PaymentEvent paymentEvent = eventLibrary.GetEventByType(currentEvent);
      ShowEventPopup(paymentEvent, currentContainerIndex);
      
    }

    /// <summary>
    /// The popup lists the description text before the icon, which is taken from the day container
    /// with the event's icon color.
    /// </summary>
    private void ShowEventPopup(PaymentEvent paymentEvent, int currentDayContainerIndex)
    {
      DayContainer currentDayContainer = dayContainers[currentDayContainerIndex];
      Sprite eventIcon = currentDayContainer.GetEventIcon();

      PopupContent iconContent = new PopupContent
      {
        ContentType = PopupContentType.IMAGE,
        Text = "",
        Image = eventIcon,
        Color = paymentEvent.IconColor
      };

      PopupContent textContent = new PopupContent
      {
        ContentType = PopupContentType.TEXT,
        Text = paymentEvent.Description,
        Image = null
      };
      
      // Start hands the event to the day container. The calendar resumes only later, through
      // OnGameEnd.
      PopupButtonCreateInfo startButtonInfo = new PopupButtonCreateInfo {
        IsUsed = true,
        Text = "Start",
        OnClickAction = () => { currentDayContainer.StartEvent(); }
      };
      
      // Skip is shown only for optional events. It simply progresses to the next event, and
      // nothing about the skipped event is recorded here.
      PopupButtonCreateInfo skipButtonInfo = new PopupButtonCreateInfo {
        IsUsed = paymentEvent.IsEventOptional,
        Text = "Skip",
        OnClickAction = () => { ProgressToNextEvent(); }
      };

      PopupCreateInfo createInfo = new PopupCreateInfo
      {
        PopupType = PopupType.LARGE,
        Title = paymentEvent.IsEventOptional ? "Optional" : "Mandatory",
        Content = new PopupContent[2] { textContent, iconContent },
        LeftButtonCreateInfo = startButtonInfo,
        RightButtonCreateInfo = skipButtonInfo,
        BlockBackground = true,
      };

      PopupManager.ShowPopup(createInfo);
    }
  }
}

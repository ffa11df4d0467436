/*
 * Names each panel that TransitionManager can bring in by tag.
 */
namespace AldaRio.General
{
    public enum PanelTag
    {
        CALENDAR,
        BILL_EVENT,
        OPTIONAL_EVENT,
        ORDER_MINIGAME,
        PAY_MINIGAME,
        COUNT_CHANGE_MINIGAME
    }
}

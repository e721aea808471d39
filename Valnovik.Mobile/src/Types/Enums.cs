/*
 * Display options: how much detail to show and which order to sort by.
 */
namespace Valnovik.Mobile.Types
{
    public enum DetailLevel
    {
        Default,
        Compact,
        Minimal,
    }

    public enum SortByOption
    {
        Alphabetically,
        MostVisited,
        LastVisited,
    }
}

/*
 * Lists the three kinds of change: added, modified or deleted.
 */
namespace TimeKeeper.Events
{
    public enum ChangeType
    {
        Added,
        Modifed,
        Deleted
    }
}

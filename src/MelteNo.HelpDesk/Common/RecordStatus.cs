/*
 * Marks a record as unchanged, added, modified or deleted.
 */
namespace MelteNo.HelpDesk
{
    public enum RecordStatus { Unchanged, Added, Modified, Deleted }
}

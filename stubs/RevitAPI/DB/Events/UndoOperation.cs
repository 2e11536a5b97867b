// Stand-in for the host's Autodesk.Revit.DB.Events.UndoOperation (RevitAPI).
namespace Autodesk.Revit.DB.Events
{
    public enum UndoOperation
    {
        TransactionCommitted = 0,
        TransactionUndone = 1,
        TransactionRedone = 2,
        TransactionGroupRolledBack = 3,
        TransactionRolledBack = 4
    }
}

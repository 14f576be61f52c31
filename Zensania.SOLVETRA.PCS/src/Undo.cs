namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the different status of rollback views
    /// </summary>
    public enum RollbackActionType
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Undo
        /// </summary>
        Undo = 1,

        /// <summary>
        /// Redo
        /// </summary>
        Redo = 2
    }

    /// <summary>
    /// Undo and redo act on the transaction identifier the caller passes in, not on a history stack
    /// kept here. Redo applies only to changes that were undone earlier for the same identifier.
    /// Both requests complete asynchronously through UndoRedoCompleted, matched by the returned
    /// action identifier.
    /// </summary>
    public interface IUndoable
    {
        /// <summary>
        /// Occurs when an undo/redo request has completed.
        /// </summary>
        event PCSEvents.UndoRedoHandler UndoRedoCompleted;

        /// <summary>
        /// Request PCS to undo the changes associated with the given transaction identifier.
        /// </summary>
        /// <param name="undoTransactionId">The undo transaction identifier.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint Undo(string undoTransactionId, MetricsInformation metricsInfo = null);

        /// <summary>
        /// Request PCS to redo the previously undone changes associated with the given transaction identifier.
        /// </summary>
        /// <param name="undoTransactionId">The undo transaction identifier.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint Redo(string undoTransactionId, MetricsInformation metricsInfo = null);
    }
}

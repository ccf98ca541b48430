/*
 * Lists the states a table can be in, from local to loading offline.
 */
namespace Calrorio.DataConnection.LocalDb
{
    public enum TableState
    {
        Local,
        Downloaded,
        ConnectionNeeded,
        LoadingOffline
    }
}

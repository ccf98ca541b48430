/*
 * Holds a single reason string describing an error.
 */
namespace Calrorio.DataConnection.Model
{
    public class Error
    {
        public string reason;
    }
}

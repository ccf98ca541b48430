/*
 * The HTTP verbs a request can use, plus a separate LOGIN kind.
 */
namespace Calrorio.DataConnection.API
{

    public enum RequestType
    {
        GET, POST, PUT, DELETE, LOGIN
    }
}

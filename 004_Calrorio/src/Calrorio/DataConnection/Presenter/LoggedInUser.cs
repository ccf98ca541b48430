/*
 * A UserBase subtype that adds no members of its own.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class LoggedInUser : UserBase { }
}

/*
 * ActiveUser derives from UserBase and adds no members of its own.
 */
namespace Calrorio.DataConnection.Presenter {

    public class ActiveUser: UserBase {
    
    }
}

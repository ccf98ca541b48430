/*
 * A list model over LibrarySlideshowBook entries with no bindings of its own.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class LibrarySlideshow : UIModel, IUIModelList<LibrarySlideshowBook> { }
}

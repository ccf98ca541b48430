/*
 * One book in the library slideshow, bound as an id and a feauteredImage, keyed by the property
 * names exactly as spelled.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class LibrarySlideshowBook : UIModel
    {
        public string id
        {
            get => this.GetBinding<string>("id");
            set => this.SetBinding("id", value);
        }
        
        public DynamicImage feauteredImage
        {
            get => this.GetBinding<DynamicImage>("feauteredImage");
            set => this.SetBinding("feauteredImage", value);
        }
    }
}

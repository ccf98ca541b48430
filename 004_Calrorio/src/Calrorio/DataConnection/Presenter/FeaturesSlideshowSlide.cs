/*
 * Holds one features slideshow slide as title, description and image bindings, each stored under a
 * key equal to its property name. ToString shows only the title, and a null title prints as empty
 * brackets, since string concatenation treats null as empty.
 */
using Calrorio.DataConnection.Model;

namespace Calrorio.DataConnection.Presenter
{
    public class FeaturesSlideshowSlide : UIModel
    {
        public override string ToString() => "FeaturesSlideshow: Title:[" + this.title + "]";

        public string title
        {
            get => this.GetBinding<string>("title");
            set => this.SetBinding("title", value);
        }
        
        public string description
        {
            get => this.GetBinding<string>("description");
            set => this.SetBinding("description", value);
        }

        public DynamicImage image
        {
            get => this.GetBinding<DynamicImage>("image");
            set => this.SetBinding("image", value);
        }
    }
}

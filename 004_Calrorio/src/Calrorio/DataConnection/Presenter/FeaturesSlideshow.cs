/*
 * FeaturesSlideshow implements IUIModelList<FeaturesSlideshowSlide> and adds no members.
 */
namespace Calrorio.DataConnection.Presenter {
    public class FeaturesSlideshow : UIModel, IUIModelList<FeaturesSlideshowSlide> {

    }

}

/*
 * A list model over LevelSelector entries that also binds the title and id of the selected level;
 * nothing here keeps them matching a list entry.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class LevelSelectorLevels : UIModel, IUIModelList<LevelSelector>
    {
        public string selectedLevelTitle
        {
            get => this.GetBinding<string>("selectedLevelTitle");
            set => this.SetBinding("selectedLevelTitle", value);
        }
        
        public string selectedLevelId
        {
            get => this.GetBinding<string>("selectedLevelId");
            set => this.SetBinding("selectedLevelId", value);
        }
    }
}

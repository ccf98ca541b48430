/*
 * One selectable item, bound as id, displayTitle and a selected flag; nothing here clears the flag
 * on other items when one is selected.
 */
namespace Calrorio.DataConnection.Presenter
{
    public class SelectItem : UIModel
    {
        public string id
        {
            get => this.GetBinding<string>("id");
            set => this.SetBinding("id", value);
        }
        
        public string displayTitle
        {
            get => this.GetBinding<string>("displayTitle");
            set => this.SetBinding("displayTitle", value);
        }

        public bool selected
        {
            get => this.GetBinding<bool>("selected");
            set => this.SetBinding("selected", value);
        }
    }
}

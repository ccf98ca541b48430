/*
 * A promotion popup bound as title, description, image and a button with its text and link, each
 * stored under a key equal to its property name.
 */
namespace Calrorio.DataConnection.Presenter
{
	public class PopupPromo : UIModel
	{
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

		public string buttonText
		{
			get => this.GetBinding<string>("buttonText");
			set => this.SetBinding("buttonText", value);
		}

		/// <summary>
		/// buttonLink is only stored here; nothing in this class opens it.
		/// </summary>
		public string buttonLink
		{
			get => this.GetBinding<string>("buttonLink");
			set => this.SetBinding("buttonLink", value);
		}
	}
}

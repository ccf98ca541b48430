/*
 * One book tile on a shelf, bound as id, title, cover image, status flags, reading progress and
 * custom cover and gradient sizes, each under a key equal to its property name.
 */
namespace Calrorio.DataConnection.Presenter
{
	public class ShelfBook : UIModel
	{
		public string id
		{
			get => this.GetBinding<string>("id");
			set => this.SetBinding("id", value);
		}

		public string title
		{
			get => this.GetBinding<string>("title");
			set => this.SetBinding("title", value);
		}

		public DynamicImage coverImage
		{
			get => this.GetBinding<DynamicImage>("coverImage");
			set => this.SetBinding("coverImage", value);
		}

		/// <summary>
		/// The sign and state flags are independent bindings; this class does not derive one from
		/// another or from progress.
		/// </summary>
		public bool isFaded
		{
			get => this.GetBinding<bool>("isFaded");
			set => this.SetBinding("isFaded", value);
		}

		public bool hasAssignedSign
		{
			get => this.GetBinding<bool>("hasAssignedSign");
			set => this.SetBinding("hasAssignedSign", value);
		}

		public bool hasReadSign
		{
			get => this.GetBinding<bool>("hasReadSign");
			set => this.SetBinding("hasReadSign", value);
		}

		public bool hasLearningMaterial
		{
			get => this.GetBinding<bool>("hasLearningMaterial");
			set => this.SetBinding("hasLearningMaterial", value);
		}

		public bool readable
		{
            get => this.GetBinding<bool>("readable");
            set => this.SetBinding("readable", value);
		}

		public bool favourite
		{
            get => this.GetBinding<bool>("favourite");
            set => this.SetBinding("favourite", value);
        }

        /// <summary>
        /// No range or clamping is applied: any float written is passed to SetBinding unchanged,
        /// and inProgress is not computed from it.
        /// </summary>
        public float progress
        {
            get => this.GetBinding<float>("progress");
            set => this.SetBinding("progress", value);
        }

        public bool inProgress
        {
            get => this.GetBinding<bool>("inProgress");
            set => this.SetBinding("inProgress", value);
        }

        /// <summary>
        /// The three custom sizes are plain floats with no unit or limit enforced here; each is set
        /// on its own.
        /// </summary>
        public float customCoverHeight
        {
            get => this.GetBinding<float>("customCoverHeight");
            set => this.SetBinding("customCoverHeight", value);
        }
        
        public float customCoverWidth
        {
            get => this.GetBinding<float>("customCoverWidth");
            set => this.SetBinding("customCoverWidth", value);
        }
        
        public float customGradientHeight
        {
            get => this.GetBinding<float>("customGradientHeight");
            set => this.SetBinding("customGradientHeight", value);
        }
    }
}

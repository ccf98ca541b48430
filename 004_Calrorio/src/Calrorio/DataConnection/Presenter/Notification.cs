/*
 * One notification entry, bound as message, id, createdAt, link and the outLined and isPlaceholder
 * flags, each under a key equal to its property name.
 */
using Calrorio.DataConnection.Model;

namespace Calrorio.DataConnection.Presenter
{
    public class Notification : UIModel
    {
        public string message
        {
            get => this.GetBinding<string>("message");
            set => this.SetBinding("message", value);
        }

        public string id
        {
            get => this.GetBinding<string>("id");
            set => this.SetBinding("id", value);
        }
        
        /// <summary>
        /// createdAt is kept as a string; nothing here parses or formats it as a date.
        /// </summary>
        public string createdAt
        {
            get => this.GetBinding<string>("createdAt");
            set => this.SetBinding("createdAt", value);
        }
        
        public bool outLined
        {
            get => this.GetBinding<bool>("outLined");
            set => this.SetBinding("outLined", value);
        }
        
        /// <summary>
        /// isPlaceholder is only a stored flag; this class does not fill or clear the other fields
        /// when it is set.
        /// </summary>
        public bool isPlaceholder
        {
            get => this.GetBinding<bool>("isPlaceholder");
            set => this.SetBinding("isPlaceholder", value);
        }

        public string link
        {
            get => this.GetBinding<string>("link");
            set => this.SetBinding("link", value);
        }
    }
}

/*
 * Holds the chosen adult account type as a userType string plus an isTeacher flag, bound under
 * keys matching the property names; nothing here keeps the two in agreement.
 */
using System.Collections.Generic;

namespace Calrorio.DataConnection.Presenter
{
    public class RegisterAdultType : UIModel
    {
        private static Dictionary<string, object> defaults = new Dictionary<string, object>
        {

        };

        public string userType
        {
            get => this.GetBinding<string>("userType");
            set => this.SetBinding("userType", value);
        }
        
        public bool isTeacher
        {
            get => this.GetBinding<bool>("isTeacher");
            set => this.SetBinding("isTeacher", value);
        }
    }
}

/*
 * A Unity component that, on Start, builds a sample Account and serializes it to indented JSON
 * with Newtonsoft.Json. It then logs the text and shows it in the Text component on the same
 * GameObject.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter {

    public class JsonTest : MonoBehaviour {
        private void Start ()
        {
            var account = new Account () 
            {
                Email = "james@example.com", 
                Active = true, 
                CreatedDate = new DateTime (2013, 1, 20, 0, 0, 0, DateTimeKind.Utc),
                Roles = new List<string> { "User", "Admin" }
            };
            string json = JsonConvert.SerializeObject (account, Formatting.Indented);
            Debug.Log (json);
              
            // GetComponent returns null when no Text component is attached, so one must be present
            // on this GameObject.
            GetComponent<Text> ().text = json;
        }

        public class Account
        {
            public string Email { get; set; }
            public bool Active { get; set; }
            public DateTime CreatedDate { get;set; }
            public IList<string> Roles { get; set; }
        }
    }
}

/*
 * Reads configuration values by key as strings, ints or comma-separated arrays. Every getter goes
 * through GetString, which looks the key up in DatabaseTables.configDataTable and falls back to a
 * built-in default table when no value is stored there.
 */
using System.Collections.Generic;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using Endpoint = Calrorio.DataConnection.API;
using System.Linq;
using UnityEngine;

namespace Calrorio.DataConnection.LocalDb
{
    public class ConfigDataDatabase : DatabaseTable<ConfigData>, IConfigDataProvider
    {
        /// <summary>
        /// Static, so shared by all instances; consulted only when no stored value is found for a
        /// key.
        /// </summary>
        static Dictionary<string, string> defaults= new Dictionary<string, string>()
        {
            {"lexile_score_steps","210,400,500,650,850"},
            {"library_tabs_topic_id","9,15,8,19"},
            {"days_book_is_new","10"},
            {"streak_bonus_steps","5:100,10:200,15:300,30:400"},
            {"lexile_score_to_form_steps","-400,-100,400"},
            {"age_to_form_steps","7,10,12"},
            {"tag_taxonomy_id","2"},
            {"grammar_taxonomy_id","3"},
            {"level_taxonomy_id","8"},
            {"topic_taxonomy_id","1"},
            {"genre_taxonomy_id","5"}
        };

        public ConfigDataDatabase(Endpoint::Endpoint<ConfigData> endpoint, string name = "Table") :
            base(endpoint, name)
        {

        }

        public string GetString(string key)
        {
            string value=null;
            // Reads through the static DatabaseTables.configDataTable rather than through this
            // instance.
            var configData=DatabaseTables.configDataTable.SelectItem<int>(item => item.key == key, null);            
            if (configData != null)
            {
                value = configData.value;
            }
            // A stored non-null value always wins over the default; a key with neither returns
            // null.
            if (value==null && defaults.ContainsKey(key))
            {
                value = defaults[key];
            }
            return value;
        }
        public int GetInt(string key)
        {
            // Missing keys and unparsable values both return 0, so callers cannot tell them from a
            // stored 0.
            var value = 0;
            var valueString=GetString(key);
            if (valueString==null)
            {
                return value;
            }
            if (int.TryParse(valueString, out value))
            {
                return value;
            }
            return value;
        }
        /// <summary>
        /// it split the config data value based on comma
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string[] GetStringArray(string key)
        {            
            string[] value = null;
            var valueString = GetString(key);
            if (valueString == null)
            {
                return value;
            }
            // Parts are not trimmed, so "9, 15" gives "9" and " 15"; a missing key returns null,
            // unlike GetIntArray.
            value = valueString.Split(',');
            return value;
        }
        /// <summary>
        /// it split the config data value based on comma
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int[] GetIntArray(string key)
        {
            var values = new List<int>();
            var valueString = GetString(key);
            if (valueString == null)
            {
                // A missing key gives an empty array, never null.
                return values.ToArray();
            }
            var valueSplited=valueString.Split(',');
            foreach (var val in valueSplited)
            {
                int number;
                // TryParse sets number to 0 on failure, so a bad entry becomes 0 instead of being
                // skipped; "-400,-100,400" gives [-400, -100, 400], while "5:100,10:200" gives [0,
                // 0].
                int.TryParse(val, out number);
                values.Add(number);
            }
            return values.ToArray();
        }
    }
}

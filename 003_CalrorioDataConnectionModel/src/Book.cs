/*
 * Book record read and written as JSON, where the nullable fields may be absent. customSize is
 * kept out of the JSON, and small helpers supply a zero narration time, a sample book and the
 * title as text.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Calrorio.DataConnection.Model
{
    [Serializable]
    public class Book : DatabaseItem
    {
        public string title;
        public ImageUrl coverUrls;
        public ImageUrl coverTallUrls;
        public ImageUrl coverShortUrls;
        public int experiencePoints;
        public Badge badges;
        public string[] terms;
        public bool isFree;
        public ImageUrl featuredImageUrls;
        public string author;
        public int numberOfPages;
        public bool isFeatured;
        public string languageId;
        public string illustratorName;
        public string narratorName;
        public string publisherName;
        public int? episodeNumber;
        public string description;
        public int? lexileScore;
        public string bkrVersion;
        public string learningMaterialLink;
        public float? narrationTime;
        public string type;
        public int? minAge;
        public int? maxAge;
        public DateTime? publishedAt;
        
        /// <summary>
        /// Newtonsoft.Json skips this field, so a size set at runtime is neither written nor read
        /// back.
        /// </summary>
        [JsonIgnore]
        public int? customSize;

        /// <summary>
        /// Reads narrationTime with null mapped to 0, so callers always get a number.
        /// </summary>
        public float NarrationTime
        {
            get
            {
                return narrationTime ?? 0;
            }
        }

        /// <summary>
        /// Builds a fresh sample book on every access, so changing one never alters the next; unset
        /// fields keep their defaults, e.g. isFree is false.
        /// </summary>
        public static Book mDefault
        {
            get
            {
                var b = new Book
                {
                    id = "01",
                    author = "Author",
                    title = "ExampleTitle"
                };
                return b;
            }
        }

        public override string ToString()
        {
            return title;
        }
    }
}

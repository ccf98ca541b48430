/*
 * The book detail view model. Every property wraps GetBinding and SetBinding with a string key
 * equal to its own name, so reads and writes go through UIModel instead of fields. The key
 * literals are written out separately, so a renamed property keeps its old key unless the string
 * changes too. UnityEngine supplies the Color type used by levelColor.
 */
using UnityEngine;

namespace Calrorio.DataConnection.Presenter {
    public class BookDetails : UIModel {

        public string id {
            get { return GetBinding<string> ("id"); }
            set { SetBinding<string> ("id", value); }
        }

        public string title {
            get { return GetBinding<string> ("title"); }
            set { SetBinding<string> ("title", value); }
        }

        public string description {
            get { return GetBinding<string> ("description"); }
            set { SetBinding<string> ("description", value); }
        }

        /// <summary>
        /// isFree, isFavourite and isReadLater are separate bool keys; this class never sets one
        /// from another.
        /// </summary>
        public bool isFree {
            get { return GetBinding<bool> ("isFree"); }
            set { SetBinding<bool> ("isFree", value); }
        }

        public bool isFavourite {
            get { return GetBinding<bool> ("isFavourite"); }
            set { SetBinding<bool> ("isFavourite", value); }
        }

        public bool isReadLater {
            get { return GetBinding<bool>("isReadLater"); }
            set { SetBinding<bool>("isReadLater", value); }
        }

        /// <summary>
        /// author and illustratorName are distinct keys, and each is a plain string.
        /// </summary>
        public string author {
            get { return GetBinding<string> ("author"); }
            set { SetBinding<string> ("author", value); }
        }

        public string illustratorName
        {
            get { return GetBinding<string>("illustratorName"); }
            set { SetBinding<string>("illustratorName", value); }
        }

        /// <summary>
        /// This is the first taxonomy pair: a heading and its terms, with the terms held as one
        /// string rather than a list.
        /// </summary>
        public string taxonomyTitle1 {
            get { return GetBinding<string> ("taxonomyTitle1"); }
            set { SetBinding<string> ("taxonomyTitle1", value); }
        }

        public string taxonomyTerms1
        {
            get { return GetBinding<string>("taxonomyTerms1"); }
            set { SetBinding<string>("taxonomyTerms1", value); }
        }

        /// <summary>
        /// The second pair has the same shape as the first, under its own two keys.
        /// </summary>
        public string taxonomyTitle2 {
            get { return GetBinding<string> ("taxonomyTitle2"); }
            set { SetBinding<string> ("taxonomyTitle2", value); }
        }

        public string taxonomyTerms2
        {
            get { return GetBinding<string>("taxonomyTerms2"); }
            set { SetBinding<string>("taxonomyTerms2", value); }
        }

        /// <summary>
        /// Images use DynamicImage, and so does badgeImage below.
        /// </summary>
        public DynamicImage coverImage
        {
            get { return GetBinding<DynamicImage> ("coverImage"); }
            set { SetBinding<DynamicImage> ("coverImage", value); }
        }

        /// <summary>
        /// The learning material flag and its link are stored separately, and nothing in this class
        /// ties the link to the flag.
        /// </summary>
        public bool hasLearningMaterial
        {
            get { return GetBinding<bool> ("hasLearningMaterial"); }
            set { SetBinding<bool> ("hasLearningMaterial", value); }
        }

        public string learningMaterialLink
        {
            get { return GetBinding<string> ("learningMaterialLink"); }
            set { SetBinding<string> ("learningMaterialLink", value); }
        }

        /// <summary>
        /// The badge data for this book is a presence flag, a title, a claimed state and an image,
        /// each under its own key.
        /// </summary>
        public bool hasBadge
        {
            get { return GetBinding<bool> ("hasBadge"); }
            set { SetBinding<bool> ("hasBadge", value); }
        }

        public string badgeTitle
        {
            get { return GetBinding<string> ("badgeTitle"); }
            set { SetBinding<string> ("badgeTitle", value); }
        }

        public bool badgeClaimed
        {
            get { return GetBinding<bool> ("badgeClaimed"); }
            set { SetBinding<bool> ("badgeClaimed", value); }
        }

        public DynamicImage badgeImage
        {
            get { return GetBinding<DynamicImage>("badgeImage"); }
            set { SetBinding<DynamicImage>("badgeImage", value); }
        }

        /// <summary>
        /// hasAssignedSign and hasReadSign are two more independent bool keys.
        /// </summary>
        public bool hasAssignedSign
        {
            get { return GetBinding<bool>("hasAssignedSign"); }
            set { SetBinding<bool>("hasAssignedSign", value); }
        }

        public bool hasReadSign {
            get { return GetBinding<bool>("hasReadSign"); }
            set { SetBinding<bool>("hasReadSign", value); }
        }

        /// <summary>
        /// readable is only stored and returned; nothing in this class computes it.
        /// </summary>
        public bool readable {
            get { return GetBinding<bool> ("readable"); }
            set { SetBinding<bool> ("readable", value); }
        }

        /// <summary>
        /// A Unity Color binding, the only member here that is not text, a flag or an image.
        /// </summary>
        public Color levelColor {
            get { return GetBinding<Color> ("levelColor"); }
            set { SetBinding<Color> ("levelColor", value); }
        }

        public string level {
            get { return GetBinding<string> ("level"); }
            set { SetBinding<string> ("level", value); }
        }

        /// <summary>
        /// Level, lexile level and experience points are all held as strings, so numeric values
        /// arrive already formatted.
        /// </summary>
        public string lexileLevel {
            get { return GetBinding<string> ("lexileLevel"); }
            set { SetBinding<string> ("lexileLevel", value); }
        }

        public string experiencePoints {
            get { return GetBinding<string> ("experiencePoints"); }
            set { SetBinding<string> ("experiencePoints", value); }
        }
    }
}

/*
 * Chooses one image URL from the size variants in an ImageUrl, based on the current screen width
 * and the caller's flags. SetUrl picks a priority list of resolutions from a static table, walks
 * it with GetImageUrlValue, and keeps the first non-empty variant in url. The constructor runs the
 * same selection, and SetUrl can be called again later to re-select.
 */
using Calrorio.DataConnection.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter {
    [Serializable]
    public class DynamicImage {
        public enum Order { high, highM, low, lowM };
        public enum Res { original_s = 0, original_m = 1, original_xl = 2, optimal = 3 }
        public const float minHighResWidth = 1440;
        public string url { get; private set; } = "";
        public bool forceRefresh;

        /// <summary>
        /// Fallback lists are tried front to back, and every list ends with original_xl and then
        /// optimal.
        /// </summary>
        private static readonly Dictionary<Order, List<Res>> resOrders = new Dictionary<Order, List<Res>>() {
            { Order.high, new List<Res>() { Res.original_xl, Res.optimal } },
            { Order.highM, new List<Res>() { Res.original_m, Res.original_xl, Res.optimal } },
            { Order.low, new List<Res>() { Res.original_s, Res.original_xl, Res.optimal } },
            { Order.lowM, new List<Res>() { Res.original_s, Res.original_m, Res.original_xl, Res.optimal } }
        };

        public DynamicImage(ImageUrl imageUrl, bool useM = false, bool useOnlyXL = false) {
            SetUrl(imageUrl, useM, useOnlyXL);
        }

        private string GetImageUrlValue(ImageUrl imageUrl, Res res) {
            string url = "";
            switch (res) {
                case Res.original_xl:
                    url = imageUrl.original_xl;
                    break;
                case Res.original_m:
                    url = imageUrl.original_m;
                    break;
                case Res.original_s:
                    url = imageUrl.original_s;
                    break;
                // Res.optimal and any other value read the optimal field.
                default:
                    url = imageUrl.optimal;
                    break;
            }
            return url;
        }

        public void SetUrl(ImageUrl imageUrl, bool useM = false, bool useOnlyXL = false) {
            if (imageUrl == null) {
                url = "";
                return;
            }
            bool highRes = true;
            if (Screen.width < minHighResWidth) {
                highRes = false;
            }
            // high is the default, and it is kept when useOnlyXL is set or when the screen is wide
            // and useM is false. For example, a width of 1080 with useM true selects lowM, so
            // original_s, original_m, original_xl and optimal are tried in that order.
            var resOrder = resOrders[Order.high];
            if (!useOnlyXL) {
                if (highRes && useM) {
                    resOrder = resOrders[Order.highM];
                }
                if (!highRes && !useM) {
                    resOrder = resOrders[Order.low];
                }
                if (!highRes && useM) {
                    resOrder = resOrders[Order.lowM];
                }
            }
            // Stays empty if every variant tried is null or empty.
            url = "";
            foreach (Res order in resOrder) {
                string imageUrlValue = GetImageUrlValue(imageUrl, order);
                if (imageUrlValue != null && imageUrlValue != "") {
                    url = imageUrlValue;
                    break;
                }
            }
        }
    }
}

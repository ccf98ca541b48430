/*
 * Records the URI of the most recently activated deep link in a static property, subscribing to
 * the library's activation event when the runtime loads; each activation overwrites the previous
 * value.
 */
using System.Runtime.CompilerServices;
using ImaginationOverflow.UniversalDeepLinking;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter {
    public class DeepLinkStart {
        public static string deepLinkUrl { get; private set; } = "";

        [RuntimeInitializeOnLoadMethod]
        static void OnRuntimeMethodLoad() {
            ImaginationOverflow.UniversalDeepLinking.DeepLinkManager.Instance.LinkActivated += Instance_LinkActivated;
        }

        private static void Instance_LinkActivated(LinkActivation s) {
            deepLinkUrl = s.Uri.ToString();
        }
    }
}

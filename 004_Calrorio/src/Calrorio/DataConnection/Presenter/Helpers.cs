/*
 * Walks up from the given transform's parent, so the transform itself is never matched, and
 * returns the first ancestor GameObject with exactly that name, or null once the root is passed.
 */
using Calrorio.Main;
using UnityEngine;

namespace Calrorio.DataConnection.Presenter {
    public static class Helpers {
        public static GameObject FindParentWithName(string nameToFind, Transform transform) {
            Transform checkedTransform = transform.parent;
            while (checkedTransform != null) {
                if (checkedTransform.gameObject.name == nameToFind) {
                    return checkedTransform.gameObject;
                }
                checkedTransform = checkedTransform.transform.parent;
            }
            return null;
        }
    }
}

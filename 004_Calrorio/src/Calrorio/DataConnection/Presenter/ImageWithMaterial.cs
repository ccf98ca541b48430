/*
 * An Image subclass whose material override only returns the base material.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.DataConnection.Presenter
{
    public class ImageWithMaterial : Image
    {
        public override Material GetModifiedMaterial(Material baseMaterial)
        {
            return base.GetModifiedMaterial(baseMaterial);
        }
    }
}

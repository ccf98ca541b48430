/*
 * On a spin, each configured scroll snap gets its own random upward velocity between 2500 and
 * 9999.
 */
using UnityEngine;

namespace DanielLochner.Assets.SimpleScrollSnap
{
    public class SlotMachine : MonoBehaviour
    {
        [SerializeField]
        protected SimpleScrollSnap[] slots;

        public void OnSpin()
        {
            foreach (SimpleScrollSnap slot in slots)
            {
                slot.AddVelocity(Random.Range(2500, 10000) * Vector2.up);
            }
        }
    }
}

/*
 * Describes one keyframe of an animated property: its time, a float value, a color value, how the
 * curve eases into it, and a weight. Each key gets a fresh GUID at construction, and Copy
 * overwrites every field, the GUID included.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;

namespace Xml
{
    [System.Serializable]
    [XmlRoot("key")]
    public class LayerAnimationKey
    {
        public float time = 0;
        public string guid = "";
        public float value = 0;
		public SerializableColor value_color = new SerializableColor(Color.white);
		/// <summary>
		/// Stored as an int holding a LayerAnimationKey.Interpolation value.
		/// </summary>
		public int interpolation = 0;
        public float weight = 0f;

        public enum Interpolation
        {
            Linear,
            EaseInOut,
            EaseIn,
            EaseOut,
            BounceIn,
            BounceOut,
            ElasticIn,
            ElasticOut
        }

        public LayerAnimationKey()
        {
            guid = System.Guid.NewGuid().ToString();
        }

        public void Copy(LayerAnimationKey aSource)
        {
            this.guid = aSource.guid;
            this.time = aSource.time;
            this.value = aSource.value;
			this.value_color = aSource.value_color;
			this.interpolation = aSource.interpolation;
			this.weight = aSource.weight;
        }            
    }

}

/*
 * Holds a layer's keyframed animations for XML and works out animated colours from their
 * properties. GetAnimationColor walks the properties in list order and picks those of the
 * requested channel through ChannelColor and ChannelOpacity. It overwrites parts of the starting
 * colour with their values at the given time. Copy makes a deep copy that keeps the guid.
 * SerializableColor turns a Color into four floats and back.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Xml
{
    /// <summary>
    /// A named keyframed animation of a layer, one property per animated channel.
    /// </summary>
    [System.Serializable]
    [XmlRoot("animation")]
    public class LayerAnimation
    {
        public string guid = "";
        public string name = "";
        public float length = 1f;

        [XmlArray("properties"), XmlArrayItem("property")]
        public List<LayerAnimationProperty> properties = new List<LayerAnimationProperty>();

        public LayerAnimation()
        {
            guid = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The colour of channel aChannel (0 the layer, 1 the text background, 2 the highlight)
        /// at aTime: aOriginal with the channel's colour and opacity properties applied; the
        /// deprecated per-component channels belong to channel 0.
        /// </summary>
        public Color GetAnimationColor(int aChannel, Color aOriginal, float aTime)
        {
            Color c = aOriginal;
            // Properties are applied in list order, so when two set the same component the later
            // one wins. For example, a ColorR_DEPRECATED property listed after a Color property
            // replaces the red that the Color property set.
            foreach (LayerAnimationProperty prop in properties)
            {
                LayerAnimationProperty.Type type = prop.GetType();
                if (type == ChannelColor(aChannel))
                {
                    Color k = prop.GetValueColor(aTime);
                    // Only red, green and blue come from the colour key. Alpha comes from an
                    // opacity property or stays at the alpha of aOriginal.
                    c.r = k.r; c.g = k.g; c.b = k.b;
                }
                else if (type == ChannelOpacity(aChannel))
                    c.a = prop.GetValue(aTime);
                else if (aChannel == 0 && type == LayerAnimationProperty.Type.ColorR_DEPRECATED)
                    c.r = prop.GetValue(aTime);
                else if (aChannel == 0 && type == LayerAnimationProperty.Type.ColorG_DEPRECATED)
                    c.g = prop.GetValue(aTime);
                else if (aChannel == 0 && type == LayerAnimationProperty.Type.ColorB_DEPRECATED)
                    c.b = prop.GetValue(aTime);
                else if (aChannel == 0 && type == LayerAnimationProperty.Type.ColorA_DEPRECATED)
                    c.a = prop.GetValue(aTime);
            }
            return c;
        }

        /// <summary>
        /// Any channel other than 1 or 2, including a negative one, maps to the layer's own type.
        /// The deprecated component channels still apply only to channel 0.
        /// </summary>
        static LayerAnimationProperty.Type ChannelColor(int aChannel)
        {
            return aChannel == 1 ? LayerAnimationProperty.Type.TextBGColor : aChannel == 2 ? LayerAnimationProperty.Type.HighlightColor : LayerAnimationProperty.Type.Color;
        }

        static LayerAnimationProperty.Type ChannelOpacity(int aChannel)
        {
            return aChannel == 1 ? LayerAnimationProperty.Type.TextBGOpacity : aChannel == 2 ? LayerAnimationProperty.Type.HighlightOpacity : LayerAnimationProperty.Type.Opacity;
        }

        public void Copy(LayerAnimation aSource)
        {
            guid = aSource.guid;
            name = aSource.name;
            length = aSource.length;
            // The copy gets a new list of new property objects, so it shares no property instance
            // with the source.
            properties = new List<LayerAnimationProperty>();
            foreach (LayerAnimationProperty prop in aSource.properties)
            {
                LayerAnimationProperty newprop = new LayerAnimationProperty();
                newprop.Copy(prop);
                properties.Add(newprop);
            }
        }
    }

    /// <summary>
    /// A Color that XmlSerializer writes as four numbers.
    /// </summary>
    [System.Serializable]
    public class SerializableColor
    {
        public float r = 1f;
        public float g = 1f;
        public float b = 1f;
        public float a = 1f;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. The fields start as opaque white.
        /// </summary>
        public SerializableColor() { }

        public SerializableColor(Color aColor)
        {
            r = aColor.r; g = aColor.g; b = aColor.b; a = aColor.a;
        }

        public Color GetColor()
        {
            return new Color(r, g, b, a);
        }
    }
}

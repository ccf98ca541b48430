/*
 * Holds one animated property of a layer as a list of timed keys and samples it at any time.
 * GetValue and GetValueColor find the nearest key at or before the time and the nearest key after
 * it, then blend between them with the easing set on the later key. UpdateOrCreateKey and
 * DeleteKey edit the keys and raise EventKeysChanged so listeners can refresh, while ClearKey and
 * ClearKeysAt remove keys without raising it. Copy builds an independent key list for duplication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using UnityEngine;

namespace Xml
{
    [System.Serializable]
    [XmlRoot("property")]
    public class LayerAnimationProperty
    {
        public delegate void Callback();
        public event Callback EventKeysChanged;

        /// <summary>
        /// Stored as an int and read back through GetType as a LayerAnimationProperty.Type.
        /// </summary>
        public int type = 0;
        public bool relative = false;

        public int KeyCount { get { return keys.Count; } }

        public string guid = "";

        /// <summary>
        /// Serialized as a keys element with one key child per entry; UpdateOrCreateKey keeps it in
        /// time order, though sampling does not rely on that order.
        /// </summary>
        [XmlArray("keys"),XmlArrayItem("key")]
        public List<LayerAnimationKey> keys = new List<LayerAnimationKey>();

        /// <summary>
        /// Saved files hold the number, so existing members must keep their numbers; the color and
        /// opacity kinds start at 100 and AnimatedImageSpeed is 999.
        /// </summary>
        public enum Type
        {
            PositionX,
            PositionY,
            Rotation,
            PivotX,
            PivotY,
            ScaleX,
            ScaleY,
            SizeX,
            SizeY,
            ColorR_DEPRECATED,
            ColorG_DEPRECATED,
            ColorB_DEPRECATED,
            ColorA_DEPRECATED,
            Color = 100,
            TextBGColor = 101,
            HighlightColor = 102,
            Opacity = 103,
            HighlightOpacity = 104,
            TextBGOpacity = 105,
            AnimatedImageSpeed = 999
        }

        public LayerAnimationProperty()
        {
            guid = System.Guid.NewGuid().ToString();
        }

        public LayerAnimationProperty.Type GetType()
        {
            return (LayerAnimationProperty.Type)type;
        }

        /// <summary>
        /// Returns the float curve value at aTime. Example: a key at time 1 with value 10 and one
        /// at 3 with value 20 give t = (2 - 1) / (3 - 1) = 0.5 at time 2, which Linear turns into
        /// 15. Before the first key the first value holds, and after the last key the last value
        /// holds.
        /// </summary>
        public float GetValue(float aTime)
        {
            LayerAnimationKey lPreviousKey = this.GetPreviousKey(aTime);
            LayerAnimationKey lNextKey = this.GetNextKey(aTime);

            if (lPreviousKey != null)
            {                
                if (lNextKey != null)
                {
                    // The previous key is at or before aTime and the next is strictly after it, so
                    // the divisor is positive and t lies in [0, 1).
                    float t = (aTime - lPreviousKey.time) / (lNextKey.time - lPreviousKey.time);
                    // The later key's interpolation and weight shape the segment that leads into
                    // it.
                    return Interpolate(lNextKey.interpolation, lNextKey.weight, lPreviousKey.value, lNextKey.value, t);
                } 
                else
                {
                    return lPreviousKey.value;
                }
            }           
            else if (lNextKey != null)
            {
                return lNextKey.value;
            }                        
            else
            {
                // With no keys an error is logged and 0 is returned instead of throwing.
                Debug.LogError("GetValue: the animation has no keys!!!");
                return 0;
            }
        }

        /// <summary>
        /// Same lookup as GetValue but on value_color, blending red, green, blue and alpha
        /// separately with the same easing and t; with no keys it logs and returns white.
        /// </summary>
        public Color GetValueColor(float aTime)
        {
            LayerAnimationKey lPreviousKey = this.GetPreviousKey(aTime);
            LayerAnimationKey lNextKey = this.GetNextKey(aTime);

            if (lPreviousKey != null)
            {                
                if (lNextKey != null)
                {
                    float t = (aTime - lPreviousKey.time) / (lNextKey.time - lPreviousKey.time);
                    Color c = Color.white;
                    c.r = Interpolate(lNextKey.interpolation, lNextKey.weight, lPreviousKey.value_color.r, lNextKey.value_color.r, t);
                    c.g = Interpolate(lNextKey.interpolation, lNextKey.weight, lPreviousKey.value_color.g, lNextKey.value_color.g, t);
                    c.b = Interpolate(lNextKey.interpolation, lNextKey.weight, lPreviousKey.value_color.b, lNextKey.value_color.b, t);
                    c.a = Interpolate(lNextKey.interpolation, lNextKey.weight, lPreviousKey.value_color.a, lNextKey.value_color.a, t);
                    return c;
                } 
                else
                {
                    return lPreviousKey.value_color.GetColor();
                }
            }           
            else if (lNextKey != null)
            {
                return lNextKey.value_color.GetColor();
            }                        
            else
            {
                Debug.LogError("GetValue: the animation has no keys!!!");
                return Color.white;
            }            
        }

        /// <summary>
        /// Maps aTime from lStart to lEnd using the numbered mode, and unknown numbers fall back to
        /// linear. The bounce modes add an offset to the linear result: BounceIn with start 0, end
        /// 10 and weight 0.5 adds Mathfx.Bounce(t) * 5.
        /// </summary>
        private float Interpolate(int aType, float aWeight, float lStart, float lEnd, float aTime)
        {
            LayerAnimationKey.Interpolation lType = (LayerAnimationKey.Interpolation)aType;

            float result = 0.0f;
            float extra = 0.0f;
            switch (lType)
            {
                case LayerAnimationKey.Interpolation.EaseInOut:
                    result = Mathfx.Hermite(lStart, lEnd, aTime);
                    break;
                case LayerAnimationKey.Interpolation.EaseIn:
                    result = Mathfx.Sinerp(lStart, lEnd, aTime);
                    break;
                case LayerAnimationKey.Interpolation.EaseOut:
                    result = Mathfx.Coserp(lStart, lEnd, aTime);
                    break;
                case LayerAnimationKey.Interpolation.BounceIn:
                    result = Mathf.Lerp(lStart, lEnd, aTime);
                    extra = Mathfx.Bounce(aTime) * (Mathf.Abs(lEnd - lStart) * aWeight);
                    break;
                case LayerAnimationKey.Interpolation.BounceOut:
                    result = Mathf.Lerp(lStart, lEnd, aTime);
                    extra = Mathfx.Bounce(1.0f - aTime) * (Mathf.Abs(lEnd - lStart) * aWeight);
                    break;
                case LayerAnimationKey.Interpolation.ElasticIn:
                    result = Mathfx.Berp(lStart, lEnd, aTime);
                    break;
                case LayerAnimationKey.Interpolation.ElasticOut:
                    // The ends are swapped and time is reversed, so this runs the ElasticIn call
                    // backwards from lEnd.
                    result = Mathfx.Berp(lEnd, lStart, 1.0f - aTime);
                    break;
                case LayerAnimationKey.Interpolation.Linear:
                default:
                    result = Mathf.Lerp(lStart, lEnd, aTime);
                    break;

            }
            return result + extra;
        }

        public void ClearKey(LayerAnimationKey aData)
        {
            keys.Remove(aData);
        }

        /// <summary>
        /// Removes every key within 0.1 of aTime; walking backwards keeps RemoveAt from shifting
        /// indexes not yet visited.
        /// </summary>
        public void ClearKeysAt(float aTime)
        {
            for (int i = keys.Count - 1; i >= 0; --i)
            {
                if (Mathf.Abs(keys[i].time - aTime) < 0.1f)
                {
                    keys.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Returns the first key in list order whose time is strictly within 0.1 of aTime, or null;
        /// this tolerance decides whether UpdateOrCreateKey edits a key or inserts one.
        /// </summary>
        public LayerAnimationKey GetKeyAt(float aTime)
        {                        
            for (int i = 0; i < keys.Count; ++i)
            {
                if (Mathf.Abs(keys[i].time - aTime) < 0.1f)
                {
                    return keys[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the key closest to aTime among those at or before it, or null. The starting
        /// distance of 10000 means a key further back than that is not found, and on equal
        /// distances the earlier list entry wins.
        /// </summary>
        public LayerAnimationKey GetPreviousKey(float aTime)
        {
            int result = -1;
            float shortest = 10000f;

            for (int i = 0; i < keys.Count; ++i)
            {
                if (keys[i].time <= aTime)
                {
                    float fr = Mathf.Abs(aTime - keys[i].time);
                    if (fr < shortest)
                    {
                        result = i;
                        shortest = fr;
                    }                    
                }                
            }

            if (result == -1)
            {
                return null;
            } 
            return keys[result];
        }

        /// <summary>
        /// Mirror of GetPreviousKey for keys strictly after aTime, so a key exactly at aTime counts
        /// as previous, never as next.
        /// </summary>
        public LayerAnimationKey GetNextKey(float aTime)
        {            
            int result = -1;
            float shortest = 10000f;

            for (int i = 0; i < keys.Count; ++i)
            {
                if (keys[i].time > aTime)
                {
                    float fr = Mathf.Abs(keys[i].time - aTime);
                    if (fr < shortest)
                    {
                        result = i;
                        shortest = fr;
                    }
                }                
            }

            if (result == -1)
            {
                return null;
            }             
            return keys[result];
        }

        /// <summary>
        /// Edits the key within 0.1 of aTime or inserts one there. Without aOverwrite the key takes
        /// the curve's current value at aTime, so adding a key leaves the shape unchanged; with
        /// aOverwrite it takes aValue.
        /// </summary>
        public void UpdateOrCreateKey(float aTime, bool aOverwrite = false, float aValue = 0f)
        {
            LayerAnimationKey lKey = this.GetKeyAt(aTime);
            if (lKey == null)
            { 
                lKey = new LayerAnimationKey();
                lKey.time = aTime;
                // On an empty list there is nothing to sample, so a new key keeps 0 unless it is
                // overwritten.
                if (!aOverwrite && keys.Count > 0)
                {
                    lKey.value = this.GetValue(aTime);
                }
                keys.Add(lKey);
                // Sorting builds a new list and replaces the keys reference, so code holding the
                // old list no longer sees changes.
                keys = keys.OrderBy(x => x.time).ToList();
            }
            if (!aOverwrite)
            {
                // For a new key this samples at the key's own time, where it is the previous key
                // at distance 0, so the value set above is kept.
                lKey.value = this.GetValue(aTime);
            }
            else
            {
                lKey.value = aValue;
            }            

            if (EventKeysChanged != null)
            {
                EventKeysChanged();
            }
        }

        /// <summary>
        /// Color version of the float overload: aValue is used only when aOverwrite is true, and
        /// otherwise the key takes the sampled color.
        /// </summary>
        public void UpdateOrCreateKey(float aTime, Color aValue, bool aOverwrite = false)
        {
            LayerAnimationKey lKey = GetKeyAt(aTime);
            if (lKey == null)
            { 
                lKey = new LayerAnimationKey();
                lKey.time = aTime;
                if (!aOverwrite && keys.Count > 0)
                {
                    lKey.value_color = new SerializableColor(this.GetValueColor(aTime));
                }
                keys.Add(lKey);
                keys = keys.OrderBy(x => x.time).ToList();
            }
            if (!aOverwrite)
            {
                lKey.value_color = new SerializableColor(this.GetValueColor(aTime));
            }
            else
            {
                lKey.value_color = new SerializableColor(aValue);
            }            

            if (EventKeysChanged != null)
            {
                EventKeysChanged();
            }            
        }

        /// <summary>
        /// Removes at most one key, the first match found from the end, and raises EventKeysChanged
        /// even when no key had that guid.
        /// </summary>
        public void DeleteKey(string aGuid)
        {            
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                if (keys[i].guid == aGuid)
                {
                    keys.RemoveAt(i);
                    break;
                }
            }

            if (EventKeysChanged != null)
            {
                EventKeysChanged();
            }            
        }

        /// <summary>
        /// Keeps the source guid and fills a new list with copies made through
        /// LayerAnimationKey.Copy, so later key edits on either property do not reach the other;
        /// event subscribers are not copied.
        /// </summary>
        public void Copy(LayerAnimationProperty aSource)
        {
			this.guid = aSource.guid;
            this.type = aSource.type;
            this.relative = aSource.relative;
            this.keys = new List<LayerAnimationKey>();            
            foreach (LayerAnimationKey key in aSource.keys)
            {
                LayerAnimationKey newkey = new LayerAnimationKey();
                newkey.Copy(key);
                keys.Add(newkey);                
            }
        }        
    }
}

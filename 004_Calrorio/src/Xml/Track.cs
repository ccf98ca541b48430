/*
 * Holds one timeline track of a given TrackType aimed at a target, with keys that each cover a
 * span from start for length and carry a string value. The Clamp methods limit where a key may
 * start or how long it may run so that it stays between its neighbours, with 1000 as the upper
 * limit when nothing follows. Only the public fields are written to XML, because the serializer
 * ignores the Target, Type and LastIndex properties.
 */
using Calrorio;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Xml
{
    [System.Serializable]
    [XmlRoot("track")]
    public class Track
    {
        [XmlIgnore]
        public string Target
        {
            get { return target; }

            set
            {
                if (target != value)
                {
                    target = value;
                }
            }
        }

        [XmlIgnore]
        public TrackType Type
        {
            get { return (TrackType)type; }
            set
            {
                type = (int)value;
            }
        }

        [XmlIgnore]
        public int LastIndex { get; set; }

        public string guid = "";

        public int type = 0;
        public string target = "";

        public List<Key> keys = new List<Key>();

        [Serializable]
        public class Key
        {
            public string guid = "";
            public float start = 0f;
            public float length = 0f;
            public bool loop = false;
            public string value = "";

            public Key()
            {
                guid = System.Guid.NewGuid().ToString();
            }

            public void Copy(Key aKey)
            {
                this.guid = aKey.guid;
                this.start = aKey.start;
                this.length = aKey.length;
                this.loop = aKey.loop;
                this.value = aKey.value;
            }
        }   

        public Track()
        {
            guid = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Returns true for the eight listed track types and false for every other type.
        /// </summary>
        public bool CanAdjustLength()
        {
            switch (Type)
            {
                case TrackType.SpeechFX:
                case TrackType.Music:
                case TrackType.MusicFX:
                case TrackType.Speech:
                case TrackType.Stickers:
                case TrackType.HighlightFX:
                case TrackType.TextFX:
                case TrackType.Layers:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the key by guid, then limits aValue so the key neither overlaps the end of an
        /// earlier key nor runs into the start of a later one. Example: keys at 0 with length 2,
        /// the moving key at 3 with length 1, and one at 5 give a minimum of 2 and a maximum of 5 -
        /// 1 = 4, so 6 clamps to 4. An unknown guid is treated as start 0 and length 0.
        /// </summary>
        public float ClampKeyStart(string aGuid, float aValue)
        {
            float start = 0.0f;
            float length = 0.0f;

            foreach (Key key in keys)
            {
                if (key.guid == aGuid)
                {
                    start = key.start;
                    length = key.length;
                    break;
                }
            }            

            float minStart = 0.0f;
            float maxStart = 1000.0f;

            foreach (Key key in keys)
            {
                if (key.guid != aGuid)
                {
                    // Keys with an equal start count as later keys and lower the maximum.
                    if (key.start < start)
                    {
                        if (key.start + key.length > minStart)
                        {
                            minStart = key.start + key.length;
                        }
                    }
                    else if (key.start - length < maxStart)
                    {
						maxStart = key.start - length;
                    }
                }
            }
			return Mathf.Clamp(aValue, minStart, maxStart);		
        }

        /// <summary>
        /// Caps aLength at the gap from aStart to the nearest later key; for example, aStart 3 with
        /// a key at 5 allows at most 2.
        /// </summary>
        public float ClampKeyLength(string aGuid, float aStart, float aLength)
        {
            float maxLength = 1000.0f;

            foreach (Key key in keys)
            {
                if (key.guid != aGuid)
                {
                    if (key.start > aStart)
                    {
                        if (key.start - aStart < maxLength)
                        {
                            maxLength = key.start - aStart;
                        }
                    }
                }
            }

            if (aLength > maxLength)
                return maxLength;

            return aLength;
        }

        /// <summary>
        /// Caps aLength at the start time of the nearest key after aStart; for example, aStart 3
        /// with a key at 5 and aLength 7 returns 5. Here the cap is an absolute time, unlike in
        /// ClampKeyLength.
        /// </summary>
        public float ClampKeyEnd(string aGuid, float aStart, float aLength)
        {
            float maxLength = 1000.0f;

            foreach (Key key in keys)
            {
                if (key.guid != aGuid)
                {
                    if (key.start > aStart)
                    {
                        if (key.start < maxLength)
                        {
                            maxLength = key.start;
                        }
                    }
                }
            }

            if (aLength > maxLength)
                return maxLength;

            return aLength;
        }

        /// <summary>
        /// Keeps the source guid and duplicates each key through Key.Copy into a new list.
        /// </summary>
        public void Copy(Track aTrack)
        {
            this.guid = aTrack.guid;
            this.type = aTrack.type;
            this.target = aTrack.target;
            this.keys = new List<Key>();
            foreach (Key key in aTrack.keys)
            {
                Key newkey = new Key();
                newkey.Copy(key);
                keys.Add(newkey);
            }
        }
    }
}

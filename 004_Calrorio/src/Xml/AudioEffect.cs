using System.Xml.Serialization;

namespace Xml
{
    /// <summary>
    /// A sound of the page (narration or an effect); Audio tracks and actions start and stop it.
    /// </summary>
    [System.Serializable]
    [XmlRoot("effect")]
    public class AudioEffect
    {
        public string guid = "";
        public string name = "";
        public string resource = "";
        public bool loop = false;
        public float volume = 1f;
        public float pitch = 1f;
        public bool interruptable = true;
        public bool autoplay = false;

        public AudioEffect()
        {
            guid = System.Guid.NewGuid().ToString();
        }

        public void Copy(AudioEffect aEffect)
        {
            guid = aEffect.guid;
            name = aEffect.name;
            resource = aEffect.resource;
            loop = aEffect.loop;
            volume = aEffect.volume;
            pitch = aEffect.pitch;
            interruptable = aEffect.interruptable;
            autoplay = aEffect.autoplay;
        }
    }

    /// <summary>
    /// Saved as the int in Track.type, so members keep their order. The first eight are the ones
    /// a page plays; the rest are the editor's older track kinds.
    /// </summary>
    public enum TrackType
    {
        Activation,
        Animation,
        Audio,
        Interaction,
        Video,
        EnableHighlight,
        DisableHighlight,
        ImageAnimation,
        Speech,
        SpeechFX,
        Music,
        MusicFX,
        Stickers,
        HighlightFX,
        TextFX,
        Layers
    }
}

using System.Collections.Generic;
using System.Xml.Serialization;

namespace Xml
{
    /// <summary>
    /// resources.xml: every file of the book, looked up by guid through ResourceHandler.
    /// </summary>
    [System.Serializable]
    [XmlRoot("resources")]
    public class Resources
    {
        [XmlArray("list"), XmlArrayItem("resource")]
        public List<Resource> list = new List<Resource>();
    }
}

namespace Calrorio
{
    /// <summary>
    /// Saved as the int in Resource.type, so members keep their order.
    /// </summary>
    public enum ResourceType
    {
        Image,
        Video,
        AudioClip,
        Font
    }
}

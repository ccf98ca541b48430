using System.Collections.Generic;
using System.Xml.Serialization;

namespace Xml
{
    /// <summary>
    /// book.xml: the book's id and its pages, in reading order.
    /// </summary>
    [System.Serializable]
    [XmlRoot("book")]
    public class Book
    {
        public string id = "";
        public string name = "";

        [XmlArray("pages"), XmlArrayItem("page")]
        public List<Page> pages = new List<Page>();
    }
}

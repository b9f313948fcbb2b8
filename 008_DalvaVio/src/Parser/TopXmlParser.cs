using System.IO;
using System.Xml.Serialization;

namespace DalvaVio.Parser
{
    /// <summary>
    /// Parses a reply into a response object.
    /// </summary>
    public interface ITopParser<T> where T : TopResponse
    {
        T Parse(string body);
    }

    /// <summary>
    /// Parses an XML reply with XmlSerializer; the response type's XmlRoot names the root element.
    /// </summary>
    public class TopXmlParser<T> : ITopParser<T> where T : TopResponse
    {
        public T Parse(string body)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(body))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}

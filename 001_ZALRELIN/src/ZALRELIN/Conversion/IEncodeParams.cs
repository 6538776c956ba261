using System.Xml;

namespace ZALRELIN.Conversion
{
    /// <summary>
    /// The encoder parameters of a conversion, written as attributes of an XML element.
    /// </summary>
    public interface IEncodeParams
    {
        void SaveToXml(XmlElement node);
    }
}

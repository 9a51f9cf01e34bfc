/*
 * Factory view over an XML document: it creates each node kind, returning IXmlNode wrappers and
 * elements as IXmlElement, and exposes the root element.
 */
namespace Newtonsoft.Json.Converters
{
    internal interface IXmlDocument : IXmlNode
    {
        IXmlNode CreateComment(string data);
        IXmlNode CreateTextNode(string text);
        IXmlNode CreateCDataSection(string data);
        IXmlNode CreateWhitespace(string text);
        IXmlNode CreateSignificantWhitespace(string text);
        /// <summary>
        /// All three declaration parts are passed as strings.
        /// </summary>
        IXmlNode CreateXmlDeclaration(string version, string encoding, string standalone);
        IXmlNode CreateXmlDocumentType(string name, string publicId, string systemId, string internalSubset);
        IXmlNode CreateProcessingInstruction(string target, string data);
        IXmlElement CreateElement(string elementName);
        /// <summary>
        /// The overloads taking a namespace URI create qualified elements and attributes; the
        /// single-name forms take no namespace.
        /// </summary>
        IXmlElement CreateElement(string qualifiedName, string namespaceURI);
        IXmlNode CreateAttribute(string name);
        IXmlNode CreateAttribute(string qualifiedName, string namespaceURI);
        IXmlElement DocumentElement { get; }
    }
}

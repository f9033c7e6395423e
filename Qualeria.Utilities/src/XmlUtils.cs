/*
 * Converts objects to XElements and back with XmlSerializer for type T: SerializeXml writes into a
 * new XDocument and returns its root element, and DeSerializeXml reads such an element back. A
 * null input gives null or default(T).
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Qualeria.Utilities
{
    /// <summary>
    /// XmlSerializer round trip between objects and XElements.
    /// </summary>
    public static class XmlUtils
    {
        public static XElement SerializeXml<T>( T obj )
        {
            if ( obj == null )
            {
                return null;
            }

            var namespaces = new XmlSerializerNamespaces();
            // Mapping an empty prefix to an empty namespace stops the serializer from adding its
            // default xsi and xsd namespace declarations to the root.
            namespaces.Add( string.Empty, string.Empty );
            var document = new XDocument();
            using ( var writer = document.CreateWriter() )
            {
                new XmlSerializer( typeof( T ) ).Serialize( writer, obj, namespaces );
            }

            return document.Root;
        }

        public static T DeSerializeXml<T>( XElement xml )
        {
            if ( xml == null )
            {
                return default( T );
            }

            using ( var reader = xml.CreateReader() )
            {
                return (T)new XmlSerializer( typeof( T ) ).Deserialize( reader );
            }
        }
    }
}

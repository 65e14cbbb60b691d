using System;
using System.IO;
using System.Xml.Serialization;

namespace Resto.Front.Api.LorraNix.XML
{
    internal static class XmlHelper
    {
        /// <returns>the object read from the XML, or null when the XML is empty or malformed</returns>
        internal static T XmlDeserializeFromString<T>(this string objectData) where T : class
        {
            if (string.IsNullOrWhiteSpace(objectData))
                return null;
            try
            {
                using (var reader = new StringReader(objectData))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}

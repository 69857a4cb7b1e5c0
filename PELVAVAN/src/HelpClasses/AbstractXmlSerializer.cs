using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace PELVAVAN.HelpClasses
{
    /// <summary>
    /// Lets XmlSerializer save a collection of an abstract type: each element is written with the
    /// full name of its concrete type in a "type" attribute and read back as that type.
    /// </summary>
    public class AbstractXmlSerializer<T> : IXmlSerializable where T : class
    {
        public AbstractXmlSerializer()
        {
        }

        public AbstractXmlSerializer(T data)
        {
            Data = data;
        }

        public T Data { get; set; }

        public static implicit operator T(AbstractXmlSerializer<T> serializer)
        {
            return null == serializer ? null : serializer.Data;
        }

        public static implicit operator AbstractXmlSerializer<T>(T data)
        {
            return null == data ? null : new AbstractXmlSerializer<T>(data);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            Type type = typeof(T).Assembly.GetType(reader.GetAttribute("type"), true);

            reader.ReadStartElement();
            Data = (T)new XmlSerializer(type).Deserialize(reader);
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            Type type = Data.GetType();

            writer.WriteAttributeString("type", type.FullName);
            new XmlSerializer(type).Serialize(writer, Data);
        }
    }
}

/*
 * Static helpers for project files. Saving writes the given objects one after another with
 * XmlSerializer inside a single root element named after the executing assembly, which carries a
 * version attribute. Loading skips the root start tag and deserializes one object for each
 * requested type, in array order, so the types must be passed in the same order the objects were
 * saved. The private constructor keeps the class from being instantiated.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Schema;
using PELVAVAN.HelpClasses;
using System.Reflection;

namespace PELVAVAN.Singletons
{
    class ProjectWriterReader
    {
        private ProjectWriterReader()
        {
        }

        /// <summary>
        /// Results are appended to the caller's list, so objects read before a failure stay in it.
        /// The reader is closed in every case.
        /// </summary>
        public static void loadProjectFromFile(String sFilePath, Type[] typesToDeserialize, ref List<Object> objectToDeSerialize)
        {
            XmlReader xmlReader = null;

            try
            {
                xmlReader = XmlReader.Create(sFilePath);

                // Consumes the root start tag; it throws if the content does not start with an
                // element, and the version attribute is not checked here.
                xmlReader.ReadStartElement();

                try
                {
                    foreach (var typeToDeserialize in typesToDeserialize)
                    {
                        var serializer = new XmlSerializer(typeToDeserialize);
                        var obj = serializer.Deserialize(xmlReader);
                        // A null result is turned into an exception that names the type being
                        // read.
                        if (obj != null)
                        {
                            objectToDeSerialize.Add(obj);
                        }
                        else
                        {
                            throw new Exception(String.Format("Bad format of project's file. Can't deserialized object of type: {0}.", typeToDeserialize.ToString()));
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (null != xmlReader)
                {
                    xmlReader.Close();
                }
            }
        }

        public static void saveProjectAtFile(String sFilePath, Object[] objectToSerialize)
        {
            // UTF-8, indented, each attribute on its own line, and no XML declaration at the top.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = System.Text.Encoding.UTF8;
            settings.Indent = true;    
            settings.OmitXmlDeclaration = true;
            settings.NewLineOnAttributes = true;
            settings.NamespaceHandling = NamespaceHandling.OmitDuplicates;

            XmlWriter xmlWriter = null;
            try
            {
                xmlWriter = XmlWriter.Create(sFilePath, settings);

                Assembly assembly = Assembly.GetExecutingAssembly();
                xmlWriter.WriteStartElement(assembly.GetName().Name);
                // The version comes from Utils.AppVersion.
                xmlWriter.WriteAttributeString("version", PELVAVAN.HelpClasses.Utils.AppVersion);

                saveObjectsToXML_(xmlWriter, objectToSerialize);

                xmlWriter.WriteEndElement();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (null != xmlWriter)
                {
                    xmlWriter.Close();
                }
            }
        }

        private static void saveObjectsToXML_(XmlWriter xmlWriter, Object[] objectToSerialize)
        {
            XmlSerializerNamespaces xmlNamespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding its
            // default xsi and xsd declarations to each serialized element.
            xmlNamespaces.Add("", "");

            foreach (var obj in objectToSerialize)
            {
                // A serializer is built from each object's runtime type, so subclasses are written
                // as themselves; a null entry fails at GetType.
                XmlSerializer serializer = new XmlSerializer(obj.GetType());
                serializer.Serialize(xmlWriter, obj, xmlNamespaces);
            }
        }
    }
}

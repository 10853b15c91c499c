// Stand-in for the maker's assembly Vector.HardwareConfigurator.Model: a plain replacement written from the
// callers in part 001 (configuration files as XML), not the maker's code.
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Model.SerializerXML;

[assembly: AssemblyVersion("1.0.0.0")]

namespace Vector.HardwareConfigurator.Model
{
    /// <summary>
    /// Reads, writes and checks hardware configuration files (XML of HardwareConfiguration).
    /// </summary>
    public static class Serialization
    {
        private static readonly XmlSerializer mSerializer = new XmlSerializer(typeof(HardwareConfiguration));

        /// <summary>
        /// Version of the program that writes files; a file of a newer version may hold what this one does not know.
        /// </summary>
        public static Version AppVersion => typeof(Serialization).Assembly.GetName().Version;

        public static HardwareConfiguration Deserialize(string path)
        {
            return Deserialize(path, false);
        }

        /// <summary>
        /// Reads a configuration file; with validate the file is first checked against the schema
        /// (XmlSchemaValidationException when it does not fit).
        /// </summary>
        public static HardwareConfiguration Deserialize(string path, bool validate)
        {
            if (validate)
            {
                Validate(path);
            }

            HardwareConfiguration configuration;
            using (var reader = XmlReader.Create(path))
            {
                configuration = (HardwareConfiguration)mSerializer.Deserialize(reader);
            }
            configuration.ResolveReferences();
            return configuration;
        }

        /// <summary>
        /// Writes the configuration as XML, stamped with the version of this program.
        /// </summary>
        public static void Serialize(HardwareConfiguration configuration, string path)
        {
            configuration.Version = AppVersion.ToString();
            using (var writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
            {
                mSerializer.Serialize(writer, configuration);
            }
        }

        /// <summary>
        /// Checks the file against the schema of the configuration XML; throws XmlSchemaValidationException on
        /// the first element, attribute or value that does not fit.
        /// </summary>
        public static void Validate(string path)
        {
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.Schemas.Add(HardwareConfigurationSchema.Schemas);
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            // Warnings too: an element the schema does not know (e.g. another root) is only a warning.
            settings.ValidationEventHandler += (sender, e) =>
                throw e.Exception as XmlSchemaValidationException
                      ?? new XmlSchemaValidationException(e.Message, e.Exception, e.Exception?.LineNumber ?? 0, e.Exception?.LinePosition ?? 0);

            using (var reader = XmlReader.Create(path, settings))
            {
                while (reader.Read())
                {
                }
            }
        }
    }
}

// Stand-in for the maker's assembly Vector.HardwareConfigurator.Model: a plain replacement written from the
// callers in part 001, not the maker's code.
using System.Xml.Schema;
using System.Xml.Serialization;
using Vector.HardwareConfigurator.Model.AbstractDataModel;

namespace Vector.HardwareConfigurator.Model.SerializerXML
{
    /// <summary>
    /// The schema of the configuration XML, made from the serialized types themselves, so it always fits what
    /// Serialization writes.
    /// </summary>
    public static class HardwareConfigurationSchema
    {
        private static XmlSchemaSet mSchemas;

        public static XmlSchemaSet Schemas
        {
            get
            {
                if (mSchemas == null)
                {
                    var schemas = new XmlSchemas();
                    var exporter = new XmlSchemaExporter(schemas);
                    exporter.ExportTypeMapping(new XmlReflectionImporter().ImportTypeMapping(typeof(HardwareConfiguration)));

                    var set = new XmlSchemaSet();
                    foreach (XmlSchema schema in schemas)
                    {
                        set.Add(schema);
                    }
                    set.Compile();
                    mSchemas = set;
                }
                return mSchemas;
            }
        }
    }
}

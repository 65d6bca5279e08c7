/*
 * Serializable root of a saved template, written to indented XML text and read back with
 * XmlSerializer. Reading fills the current instance by deserializing a separate object and copying
 * its fields over.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace LabelsMaker.Models
{
    public class TemplateObject
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string From { get; set; }
        public string WhereTo { get; set; }
        public ObservableCollection<CanvasObject> CanvasObjects { get; set; }

        public string ConvertToXml()
        {
            var xml = "";
            // Serializes the public properties, including every CanvasObject and its TextObjects,
            // into the StringWriter.
            var serializer = new XmlSerializer(typeof(TemplateObject));
            using (var sww = new StringWriter())
            {
                using (var writer = XmlWriter.Create(sww, new XmlWriterSettings(){Indent = true}))
                {
                    serializer.Serialize(writer, this);
                    xml = sww.ToString();
                }
            }

            return xml;
        }

        /// <summary>
        /// Deserialization always produces a new instance, so its values are copied into this one;
        /// failures are logged to the console and rethrown.
        /// </summary>
        public void LoadFromXml(string xml)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(TemplateObject));
                using (var reader = new StringReader(xml))
                {
                    TemplateObject templateObject = (TemplateObject)serializer.Deserialize(reader);
                    CopyTemplateObjectData(templateObject);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        private void CopyTemplateObjectData(TemplateObject templateObject)
        {
            Name = templateObject.Name;
            Description = templateObject.Description;
            From = templateObject.From;
            WhereTo = templateObject.WhereTo;
            // The canvas list is taken by reference from the deserialized object, not copied.
            CanvasObjects = templateObject.CanvasObjects;
        }
    }
}

/*
 * Holds one template: its descriptive fields and a list of ECanvas pages, and pushes any assigned
 * data source down to every page. Saving goes from ETemplate to TemplateObject (each canvas
 * through ConvertToCanvasObject), then to an XML string and an XmlDocument; loading runs the same
 * chain backwards and rebuilds the page list.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Xml;
using LabelsMaker.Models.Base;

namespace LabelsMaker.Models
{
    class ETemplate : PropertyChangeNotifier
    {
        private string name;
        private string description;
        private string whereTo;
        private string from;
        private ObservableCollection<ECanvas> eCanvasList;

        private IETemplateDataSource dataSource;
        private DataTable dataSourceDT;

        public string Name
        {
            get => name;
            set => Set(ref name, value);
        }

        public string Description
        {
            get => description;
            set => Set(ref description, value);
        }
        public string From
        {
            get => from;
            set => Set(ref from, value);
        }
        public string WhereTo
        {
            get => whereTo;
            set => Set(ref whereTo, value);
        }
        public IETemplateDataSource DataSource
        {
            get => dataSource;
            set
            {
                Set(ref dataSource, value);
                // The value is stored and then copied to each canvas in a snapshot of the list;
                // ECanvasList must already be set, and canvases added later do not receive it.
                ECanvasList.ToList().ForEach(ec => { ec.DataSource = value; });
            }
        }

        public DataTable DataSourceDT
        {
            get => dataSourceDT;
            set
            {
                Set(ref dataSourceDT, value);
                // Same propagation as DataSource, for the DataTable source that
                // GetECanvasForPrintDT reads.
                ECanvasList.ToList().ForEach(ec => { ec.DataSourceDT = value; });
            }
        }

        public ObservableCollection<ECanvas> ECanvasList
        {
            get => eCanvasList;
            set => Set(ref eCanvasList, value);
        }

        
        public XmlDocument ConvertToXml()
        {
            // The XML text comes from TemplateObject's XmlSerializer output and is parsed back
            // into a DOM for the caller.
            string xml = ConvertToTemplateObject().ConvertToXml();
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xml);
            return xmlDocument;
        }

        public TemplateObject ConvertToTemplateObject()
        {

            TemplateObject templateObject = new TemplateObject()
            {
                Name = Name,
                Description = Description,
                From = From,
                WhereTo = WhereTo
            };
            templateObject.CanvasObjects = new ObservableCollection<CanvasObject>();
            foreach (ECanvas eCanvas in ECanvasList)
            {
                templateObject.CanvasObjects.Add(eCanvas.ConvertToCanvasObject());
            }
            return templateObject;
        }

        public void LoadFromXml(XmlDocument xmlDocument)
        {
            // Errors are written to the console and rethrown, so callers still see the failure.
            try
            {
                TemplateObject templateObject = new TemplateObject();
                templateObject.LoadFromXml(xmlDocument.InnerXml);
                LoadFromTemplateObject(templateObject);
            }

            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
           
        }

        public void LoadFromTemplateObject(TemplateObject templateObject)
        {
            Name = templateObject.Name;
            Description = templateObject.Description;
            From = templateObject.From;
            WhereTo = templateObject.WhereTo;
            // Writes the field directly, bypassing the ECanvasList setter, and replaces the whole
            // page list rather than merging; the new canvases get no data source until DataSource
            // or DataSourceDT is set again.
            eCanvasList = new ObservableCollection<ECanvas>();

            foreach (CanvasObject canvasObject in templateObject.CanvasObjects)
            {
                ECanvas eCanvas = new ECanvas();
                eCanvas.LoadFromCanvasObject(canvasObject);
                eCanvasList.Add(eCanvas);
            }
        }
    }
}

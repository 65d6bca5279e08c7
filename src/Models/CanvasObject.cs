/*
 * Plain data shape of one label canvas (name, description, size and text objects) that is
 * serialized to XML inside TemplateObject.
 */
using System.Collections.ObjectModel;

namespace LabelsMaker.Models
{
    public class CanvasObject
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public ObservableCollection<TextObject> TextObjects { get; set; }
    }
}

/*
 * Round-trips a kit through ConvertToXml and LoadFromXml into a fresh TemplateObject. It then
 * compares the kit header, both canvases with their names and sizes, and every string property of
 * the single text object.
 */
using System.Collections.ObjectModel;
using LabelsMaker.Models;
using Xunit;

namespace LabelsMaker.Tests
{
    public class TemplateObjectTests
    {
        [Fact]
        public void XmlRoundTripKeepsKitCanvasesAndTextObjects()
        {
            var text = new TextObject
            {
                Text = "[%Price%] руб.", Width = "30.5", Height = "6", Angle = "90", IsWraping = "False",
                FontSize = "12", FontName = "Arial", Top = "1.5", Left = "2.5"
            };
            var template = new TemplateObject
            {
                Name = "Набор", Description = "Описание", From = "Склад", WhereTo = "Магазин",
                CanvasObjects = new ObservableCollection<CanvasObject>
                {
                    new CanvasObject { Name = "Ценник", Description = "малый", Width = 55, Height = 35,
                        TextObjects = new ObservableCollection<TextObject> { text } },
                    new CanvasObject { Name = "Пустой", Width = 100, Height = 70,
                        TextObjects = new ObservableCollection<TextObject>() }
                }
            };

            var loaded = new TemplateObject();
            loaded.LoadFromXml(template.ConvertToXml());

            Assert.Equal(("Набор", "Описание", "Склад", "Магазин"), (loaded.Name, loaded.Description, loaded.From, loaded.WhereTo));
            Assert.Equal(2, loaded.CanvasObjects.Count);
            var first = loaded.CanvasObjects[0];
            Assert.Equal(("Ценник", "малый", 55d, 35d), (first.Name, first.Description, first.Width, first.Height));
            var second = loaded.CanvasObjects[1];
            Assert.Equal(("Пустой", 100d, 70d), (second.Name, second.Width, second.Height));
            Assert.Empty(second.TextObjects);
            var loadedText = Assert.Single(first.TextObjects);
            // The tuple of all nine original text properties must equal the loaded one field by
            // field.
            Assert.Equal(
                (text.Text, text.Width, text.Height, text.Angle, text.IsWraping, text.FontSize, text.FontName, text.Top, text.Left),
                (loadedText.Text, loadedText.Width, loadedText.Height, loadedText.Angle, loadedText.IsWraping,
                 loadedText.FontSize, loadedText.FontName, loadedText.Top, loadedText.Left));
        }
    }
}

/*
 * Maps an ECanvas to and from the plain CanvasObject stored in templates, converting each text
 * block with ETextBlock's own conversion methods.
 */
using System.Collections.ObjectModel;

namespace LabelsMaker.Models
{
    public static class ECanvasConverterExtension
    {
        public static CanvasObject ConvertToCanvasObject(this ECanvas eCanvas)
        {
            CanvasObject canvasObject = new CanvasObject()
            {
                Name = eCanvas.Name,
                Description = eCanvas.Description,
                Height = eCanvas.Height,
                Width = eCanvas.Width
            };
            canvasObject.TextObjects = new ObservableCollection<TextObject>();
            foreach (ETextBlock eTextBlock in eCanvas.ETextBlocks)
            {
                canvasObject.TextObjects.Add(eTextBlock.ConvertToTextObject());
            }
            

            return canvasObject;
        }

        /// <summary>
        /// Sets size, name and description, then appends one new ETextBlock per TextObject through
        /// AddTextBlock; blocks already on the canvas stay, and the same canvasObject is returned.
        /// </summary>
        public static CanvasObject LoadFromCanvasObject(this ECanvas eCanvas, CanvasObject canvasObject)
        {
            eCanvas.Height=canvasObject.Height;
            eCanvas.Width = canvasObject.Width;
            eCanvas.Description = canvasObject.Description;
            eCanvas.Name = canvasObject.Name;

            foreach (TextObject textObject in canvasObject.TextObjects)
            {
                ETextBlock eTextBlock = new ETextBlock();
                eTextBlock.LoadFromTextObject(textObject);
                eCanvas.AddTextBlock(eTextBlock);
            }

            return canvasObject;
        }
    }
}

/*
 * Maps a label text element to and from TextObject, a plain record whose fields are all strings,
 * for storage. ConvertToTextObject writes the millimetre size and position, the angle, the font,
 * the font size and the wrapping flag. LoadFromTextObject parses them back one by one and applies
 * each only if it parses, so a missing or malformed field leaves the element's current value. Both
 * directions format and parse numbers with the current culture.
 */
using LabelsMaker.Models.Base;
using System.Linq;

namespace LabelsMaker.Models
{
    /// <summary>
    /// Every field is a string, so any value can be kept as text; LoadFromTextObject does the
    /// parsing.
    /// </summary>
    public class TextObject
    {
        /// <summary>
        /// Текст в TextBlock
        /// </summary>
        public string Text
        {
            get;
            set;
        }
        /// <summary>
        /// Ширина TextBlock
        /// </summary>
        public string Width
        {
            get;
            set;
        }
        /// <summary>
        /// Высота TextBlock
        /// </summary>
        public string Height
        {
            get;
            set;
        }
        /// <summary>
        /// Угол поворота TextBlock
        /// </summary>
        public string Angle
        {
            get;
            set;
        }
        /// <summary>
        /// Перенос текста в TextBlock
        /// </summary>
        public string IsWraping
        {
            get;
            set;
        }
        /// <summary>
        /// Размер шрифта в TextBlock
        /// </summary>
        public string FontSize
        {
            get;
            set;
        }
        /// <summary>
        /// Название шрифта
        /// </summary>
        public string FontName
        {
            get;
            set;
        }
        /// <summary>
        /// Координата верхней границы TextBlock в канве
        /// </summary>
        public string Top
        {
            get;
            set;
        }
        /// <summary>
        /// Координата левой границы TextBlock в канве
        /// </summary>
        public string Left
        {
            get;
            set;
        }
    }
    public static class ETextBlockConverterExtension
    {
        //этот метод получает текущие параметры и переводит их в объект соответствующего класса
        public static TextObject ConvertToTextObject(this ETextBlock eTextBlock)
        {
            // Name is not part of the record. Sizes and position are taken in millimetres, so the
            // record does not depend on the screen unit.
            var textObject = new TextObject()
            {
                Text = eTextBlock.Text,
                Angle = eTextBlock.Angle.ToString(),
                Height = eTextBlock.HeightMM.ToString(),
                Width = eTextBlock.WidthMM.ToString(),
                FontName = eTextBlock.TextBlockFontFamily.ToString(),
                FontSize = eTextBlock.FontSize.ToString(),
                IsWraping = eTextBlock.IsWraping.ToString(),
                Top = eTextBlock.CanvasTopMM.ToString(),
                Left = eTextBlock.CanvasLeftMM.ToString(),
            };
            return textObject;
        }
        public static void LoadFromTextObject(this ETextBlock eTextBlock, TextObject textObject)
        {
            // Text is assigned unconditionally, including null.
            eTextBlock.Text = textObject.Text;
            double result;
            if (double.TryParse(textObject.Angle, out result))
            {
                eTextBlock.Angle = result;
            }
            if (double.TryParse(textObject.Height, out result))
            {
                // Each MM setter also updates the unit-based property through the handshake in
                // ETextBlock.
                eTextBlock.HeightMM = result;
            }
            if (double.TryParse(textObject.Width, out result))
            {
                eTextBlock.WidthMM = result;
            }

            if (double.TryParse(textObject.FontSize, out result))
            {
                eTextBlock.FontSize = result;
            }
            if (double.TryParse(textObject.Top, out result))
            {
                eTextBlock.CanvasTopMM = result;
            }
            if (double.TryParse(textObject.Left, out result))
            {
                eTextBlock.CanvasLeftMM = result;
            }
            bool boolResult;
            if (bool.TryParse(textObject.IsWraping, out boolResult))
            {
                eTextBlock.IsWraping = boolResult;
            }

            // Fonts are matched by their string form against FontsCollection, the same form
            // ConvertToTextObject wrote. An unknown name keeps the current font.
            var findedFont = eTextBlock.FontsCollection.FirstOrDefault(f => f.ToString() == textObject.FontName);
            if (findedFont != null)
            {
                eTextBlock.TextBlockFontFamily = findedFont;
            }
        }
    }
}

// Stand-in for PdfSharp.Xps's XpsConverter, which no package registry serves. It draws only the
// text of an XPS document (Glyphs elements) onto PDF pages of the same size; paths and images are
// left out. Fonts come from PDFsharp's own resolving.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Snippets.Font;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        /// <summary>
        /// Converts the docIndex-th FixedDocument of an XPS file into a PDF file.
        /// </summary>
        public static void Convert(string xpsFileName, string pdfFileName, int docIndex)
        {
            if (GlobalFontSettings.FontResolver == null && GlobalFontSettings.FallbackFontResolver == null)
                GlobalFontSettings.FallbackFontResolver = new FailsafeFontResolver();

            using var zip = ZipFile.OpenRead(xpsFileName);
            var rels = ReadPart(zip, "/_rels/.rels");
            var sequencePart = ResolvePart("/", rels.Root.Elements()
                .First(r => ((string)r.Attribute("Type")).EndsWith("/fixedrepresentation")).Attribute("Target").Value);
            var documentPart = ResolvePart(sequencePart, ReadPart(zip, sequencePart).Root.Elements()
                .Where(e => e.Name.LocalName == "DocumentReference").ElementAt(docIndex).Attribute("Source").Value);

            using var pdf = new PdfDocument();
            foreach (var pageContent in ReadPart(zip, documentPart).Root.Elements().Where(e => e.Name.LocalName == "PageContent"))
            {
                var fixedPage = ReadPart(zip, ResolvePart(documentPart, pageContent.Attribute("Source").Value)).Root;
                var page = pdf.AddPage();
                page.Width = XUnit.FromPresentation(ReadDouble(fixedPage, "Width"));
                page.Height = XUnit.FromPresentation(ReadDouble(fixedPage, "Height"));
                using var gfx = XGraphics.FromPdfPage(page, XGraphicsUnit.Presentation);
                foreach (var glyphs in fixedPage.Descendants().Where(e => e.Name.LocalName == "Glyphs"))
                    DrawGlyphs(gfx, glyphs);
            }
            pdf.Save(pdfFileName);
        }

        static void DrawGlyphs(XGraphics gfx, XElement glyphs)
        {
            var text = (string)glyphs.Attribute("UnicodeString");
            if (string.IsNullOrEmpty(text)) return;
            if (text.StartsWith("{}")) text = text.Substring(2);

            // The element's own transform applies first, then those of the canvases around it.
            var matrix = XMatrix.Identity;
            foreach (var element in new[] { glyphs }.Concat(glyphs.Ancestors()))
            {
                var transform = (string)element.Attribute("RenderTransform");
                if (transform == null) continue;
                var m = transform.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                matrix.Append(new XMatrix(m[0], m[1], m[2], m[3], m[4], m[5]));
            }

            var state = gfx.Save();
            gfx.MultiplyTransform(matrix);
            gfx.DrawString(text, new XFont("Arial", ReadDouble(glyphs, "FontRenderingEmSize")), XBrushes.Black,
                ReadDouble(glyphs, "OriginX"), ReadDouble(glyphs, "OriginY"), XStringFormats.BaseLineLeft);
            gfx.Restore(state);
        }

        static double ReadDouble(XElement element, string name) =>
            double.Parse(element.Attribute(name).Value, CultureInfo.InvariantCulture);

        /// <summary>
        /// Turns a part reference, absolute or relative to the part that holds it, into a part name.
        /// </summary>
        static string ResolvePart(string basePart, string source) =>
            new Uri(new Uri("http://package" + basePart), source).AbsolutePath;

        static XDocument ReadPart(ZipArchive zip, string partName)
        {
            var entryName = Uri.UnescapeDataString(partName).TrimStart('/');
            var entry = zip.Entries.First(e => string.Equals(e.FullName, entryName, StringComparison.OrdinalIgnoreCase));
            using var stream = entry.Open();
            return XDocument.Load(stream);
        }
    }
}

using System;
using System.Linq;
using System.Windows.Media;

namespace LabelsMaker.Models
{
    /// <summary>
    /// Centralizes handling for EAN/COD barcode values so preview and PDF use the same rules.
    /// </summary>
    internal static class BarcodeValueFormatter
    {
        /// <summary>
        /// Latin column name used by data source templates for EAN/COD barcodes.
        /// </summary>
        public const string BarcodeColumnName = "STRIH1_CODPRODUCER";

        /// <summary>
        /// Lengths printed as they are, including their own check digit.
        /// </summary>
        private static readonly int[] SupportedBarcodeLengths = { 8, 12, 13 };
        /// <summary>
        /// For these lengths a "?" is appended as the check-digit position; for example "1234567"
        /// becomes "1234567?".
        /// </summary>
        private static readonly int[] SupportedBarcodeLengthsWithoutCheckDigit = { 7, 11 };
        private static readonly Uri ApplicationPackUri = new Uri("pack://application:,,,/", UriKind.Absolute);

        /// <summary>
        /// Libre Barcode EAN13 Text font shared by WPF rendering passes.
        /// </summary>
        public static FontFamily BarcodeFontFamily { get; } =
            new FontFamily(ApplicationPackUri, "./Resources/#Libre Barcode EAN13 Text");

        /// <summary>
        /// Returns true when the column should be treated as an EAN/COD barcode source.
        /// </summary>
        public static bool IsBarcodeColumn(string columnName)
        {
            return string.Equals(columnName?.Trim(), BarcodeColumnName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Converts raw data into the final text rendered by the label engine.
        /// </summary>
        public static string GetDisplayValue(string columnName, object rawValue, out bool shouldRenderAsBarcode)
        {
            // Null raw values become an empty string, which is returned unchanged.
            var normalizedValue = (rawValue ?? string.Empty).ToString() ?? string.Empty;
            shouldRenderAsBarcode = false;

            if (!IsBarcodeColumn(columnName))
            {
                return normalizedValue;
            }

            var trimmedValue = normalizedValue.Trim();
            // Blank or non-digit values fall through as plain text, with their original spacing
            // kept.
            if (string.IsNullOrEmpty(trimmedValue) || !trimmedValue.All(char.IsDigit))
            {
                return normalizedValue;
            }

            if (SupportedBarcodeLengths.Contains(trimmedValue.Length))
            {
                shouldRenderAsBarcode = true;
                return trimmedValue;
            }

            if (SupportedBarcodeLengthsWithoutCheckDigit.Contains(trimmedValue.Length))
            {
                shouldRenderAsBarcode = true;
                // The returned value is trimmed, unlike the plain-text paths that return the
                // original string.
                return trimmedValue + "?";
            }

            return normalizedValue;
        }

        /// <summary>
        /// Allows the font fallback only when the visible template text is exactly one barcode placeholder.
        /// </summary>
        public static bool CanUseBarcodeFontForTemplate(string templateText, string placeholder)
        {
            if (string.IsNullOrWhiteSpace(templateText) || string.IsNullOrEmpty(placeholder))
            {
                return false;
            }

            // Every copy of the placeholder is removed, so text that repeats only the placeholder
            // also qualifies.
            var remainingText = templateText.Replace(placeholder, string.Empty);
            return string.IsNullOrWhiteSpace(remainingText);
        }
    }
}

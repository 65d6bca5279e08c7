/*
 * Declares the command-line options for the CommandLineParser library. Each property carries an
 * Option attribute with a short letter, a long name and help text, and the parser fills the
 * properties from the arguments. Only PathToKit is required. Every value except CsvSeparator is
 * kept as a string, so numbers, sizes and yes/no values arrive unparsed.
 */
using CommandLine;

namespace LabelsMaker.Models
{
    class StartUpOptions
    {
        [Option('p', "PathToKit",
         Required = true, HelpText = "Путь к xml файлу набора шаблонов.")]
        public string PathToKit { get; set; }

        [Option('n', "NameOfSample",
     Required = false, HelpText = "Название шаблона в наборе.")]
        public string NameOfSample { get; set; }

        [Option('s', "PathToSource",
 Required = false, HelpText = "Путь к файлу с источником данных (xls, xlsx, csv).")]
        public string PathToSource { get; set; }

        [Option('m', "NameOfSheet",
Required = false, HelpText = "Имя листа в источнике.")]
        public string NameOfSheet { get; set; }

        /// <summary>
        /// Declared as a string instead of a bool, so the option expects a value after it instead
        /// of acting as a bare switch. The same holds for Landscape.
        /// </summary>
        [Option('f', "FirstRowIsHeaders",
Required = false, HelpText = "Первая строка в источнике - это заголовки.")]
        public string FirstRowIsHeaders { get; set; }

        /// <summary>
        /// Holds '\0' until assigned.
        /// </summary>
        char csvSeparator;
        [Option('e', "CsvSeparator",
Required = false, HelpText = "Разделитель в csv файле (по умолчанию запятая).")]
        public char CsvSeparator {
            get { return csvSeparator; }
            // Any assignment raises IsSeparatorDefinitely, which tells an explicitly given
            // separator apart from the unset default.
            set { csvSeparator = value; IsSeparatorDefinitely = true; }
        }

        public bool IsSeparatorDefinitely { get; private set; }

        [Option('u', "PathToOutFile",
Required = false, HelpText = "Путь к выходному файлу. Если не указан, то программа запуститься в обычном режиме.")]
        public string PathToOutFile { get; set; }

        [Option('l', "MarginLeft",
Required = false, HelpText = "Левое поле выходного pdf файла.")]
        public string MarginLeft { get; set; }

        [Option('r', "MarginRight",
Required = false, HelpText = "Правое поле выходного pdf файла.")]
        public string MarginRight { get; set; }

        [Option('t', "MarginTop",
Required = false, HelpText = "Верхнее поле выходного pdf файла.")]
        public string MarginTop { get; set; }

        [Option('b', "MarginBot",
Required = false, HelpText = "Нижнее поле выходного pdf файла.")]
        public string MarginBot { get; set; }

        [Option('w', "SheetWidth",
Required = false, HelpText = "Ширина выходного листа.")]
        public string SheetWidth { get; set; }

        [Option('h', "SheetHeight",
Required = false, HelpText = "Высота выходного листа.")]
        public string SheetHeight { get; set; }

        /// <summary>
        /// A named size, kept apart from the explicit SheetWidth and SheetHeight options.
        /// </summary>
        [Option('z', "SheetSize",
Required = false, HelpText = "Название размера выходного листа (A1-A6).")]
        public string SheetSize { get; set; }

        [Option('a', "Landscape",
Required = false, HelpText = "Горизонтальная ориентация выходного листа.")]
        public string Landscape { get; set; }
    }
}

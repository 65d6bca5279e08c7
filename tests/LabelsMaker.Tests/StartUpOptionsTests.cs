/*
 * Parses one full argument list with the same parser call App uses, and checks that each short
 * option lands in its StartUpOptions property.
 */
using CommandLine;
using LabelsMaker.Models;
using Xunit;

namespace LabelsMaker.Tests
{
    public class StartUpOptionsTests
    {
        [Fact]
        public void CommandLineArgumentsParseAsAppReadsThem()
        {
            var result = Parser.Default.ParseArguments<StartUpOptions>(new[]
                { "-p", "kit.xml", "-s", "data.csv", "-u", "labels.pdf", "-e", ";", "-z", "A4", "-a", "true" });

            var options = Assert.IsType<Parsed<StartUpOptions>>(result).Value;
            Assert.Equal("kit.xml", options.PathToKit);
            Assert.Equal("data.csv", options.PathToSource);
            Assert.Equal("labels.pdf", options.PathToOutFile);
            Assert.Equal(';', options.CsvSeparator);
            Assert.True(options.IsSeparatorDefinitely);
            Assert.Equal("A4", options.SheetSize);
            // Landscape is kept as the raw string, not converted to a bool.
            Assert.Equal("true", options.Landscape);
        }
    }
}

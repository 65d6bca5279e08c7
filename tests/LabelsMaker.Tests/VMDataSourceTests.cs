/*
 * Builds a three-sheet workbook in a temp file and opens it with VMDataSource. It then reads
 * sheets through GetDataFromExcel four ways: first row as headers, auto-named columns, after
 * switching sheets, and the exception for an empty sheet.
 */
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using LabelsMaker.ViewModels;
using Xunit;

namespace LabelsMaker.Tests
{
    public class VMDataSourceTests
    {
        [Fact]
        public void ExcelSheetsLoadWithOrWithoutHeaderRow()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (var workbook = new XLWorkbook())
            {
                var prices = workbook.AddWorksheet("Цены");
                prices.Cell(1, 1).Value = "Name";
                prices.Cell(1, 2).Value = "Price";
                prices.Cell(2, 1).Value = "Хлеб";
                prices.Cell(2, 2).Value = 45;
                prices.Cell(3, 1).Value = "Молоко";
                prices.Cell(3, 2).Value = 80;
                var codes = workbook.AddWorksheet("Коды");
                codes.Cell(1, 1).Value = "Code";
                // The code is written as text, so it is read back as the same digit string.
                codes.Cell(2, 1).Value = "4600000000000";
                workbook.AddWorksheet("Пусто");
                workbook.SaveAs(path);
            }

            try
            {
                var vm = new VMDataSource(null);
                vm.OpenExcel(path);

                var table = vm.GetDataFromExcel();
                Assert.Equal(new[] { "Name", "Price" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(2, table.Rows.Count);
                // The numeric cell 80 comes back as the string "80".
                Assert.Equal(("Молоко", "80"), (table.Rows[1]["Name"], table.Rows[1]["Price"]));

                vm.IsFirstRowHeaders = false;
                table = vm.GetDataFromExcel();
                // Without a header row, columns are named AutoHeader_ plus a zero-based index, and
                // the header row turns into data, giving 3 rows.
                Assert.Equal(new[] { "AutoHeader_0", "AutoHeader_1" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(3, table.Rows.Count);
                Assert.Equal("Name", table.Rows[0][0]);

                vm.IsFirstRowHeaders = true;
                vm.SelectedXLWorksheet = vm.XLWorksheets.Worksheet("Коды");
                table = vm.GetDataFromExcel();
                Assert.Equal("4600000000000", Assert.Single(table.Rows.Cast<System.Data.DataRow>())["Code"]);

                vm.SelectedXLWorksheet = vm.XLWorksheets.Worksheet("Пусто");
                // A sheet with no cells makes GetDataFromExcel throw a plain Exception with this
                // message.
                Assert.Equal("Данные не найдены", Assert.Throws<Exception>(() => vm.GetDataFromExcel()).Message);
            }
            finally
            {
                // The workbook file is removed even when an assertion fails.
                File.Delete(path);
            }
        }
    }
}

/*
 * In-memory version of the row-and-cell data source that ECanvas.GetECanvasForPrint reads: a
 * source holds rows, each row holds cells, and each cell pairs a placeholder name with a string
 * value. Both collections start empty.
 */
using System.Collections.ObjectModel;
using LabelsMaker.Models.Base;

namespace LabelsMaker.Models
{
    class EDataSource : IETemplateDataSource
    {

        public ObservableCollection<IETemplateRow> Rows { get; set; }

        public EDataSource()
        {
            Rows = new ObservableCollection<IETemplateRow>();
        }


    }

    class EDataRow : IETemplateRow
    {
        public ObservableCollection<IETemplateCell> Cells { get; set; }
        public EDataRow()
        {
            Cells = new ObservableCollection<IETemplateCell>();
        }
    }


    class EDataCell : IETemplateCell
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

/*
 * Contract for a template row that exposes its cells as a settable observable collection.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using LabelsMaker.ViewModels;
using LabelsMaker.Models;

namespace LabelsMaker.Models
{
    public interface IETemplateRow
    {
        ObservableCollection<IETemplateCell> Cells { get; set; }
    }
}

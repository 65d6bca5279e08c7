/*
 * Contract for a template cell that holds a settable name and string value.
 */
using System.Windows;
using System.Windows.Controls;
using LabelsMaker.ViewModels;
using LabelsMaker.Models;

namespace LabelsMaker.Models
{
    public interface IETemplateCell
    {
        string Name { get; set; }
        string Value { get; set; }
    }
}

using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LabelsMaker.Models.Base
{
    /// <summary>
    /// Реализация оповещения о инзменении свойств
    /// </summary>
    public class PropertyChangeNotifier : INotifyPropertyChanged
    {
        /// <summary>
        /// This is null until something subscribes, and until then OnPropertyChanged does nothing.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>Оповестить об изменении свойства</summary>
        /// <param name="PropertyName">Имя свойства. Если значение свойства не указанно, 
        /// то будет использовано имя того свойства или метода, который был вызван (доступно только с C#5 / VS 2012)</param>

        protected virtual void OnPropertyChanged([CallerMemberName] string? PropertyName = null) =>
            PropertyChanged?.Invoke(this, new(PropertyName));
                        
        /// <summary>
        /// Задать новое значение свойства с проверкой значения и автоматическим вызовом события
        /// </summary>
        /// <typeparam name="T">Тип свойства</typeparam>
        /// <param name="field">Поле, которое соответствует свойству</param>
        /// <param name="value">Новое значение свойства</param>
        /// <param name="PropertyName">Имя свойства. Если значение свойства не указанно, 
        /// то будет использовано имя того свойства или метода, который был вызван (доступно только с C#5 / VS 2012)</param>
        /// <returns>Истина, если значение свойства было изменено</returns>
        protected virtual bool Set<T>(
            ref T field,
            T value,
            [CallerMemberName] string? PropertyName = null)
        {
            // Equals treats null on either side correctly. An equal value leaves the field alone
            // and raises no event.
            if (Equals(field, value)) return false;

            // The field is assigned before the event is raised, so handlers that read the property
            // already see the new value.
            field = value;
            OnPropertyChanged(PropertyName);

            // Callers can use the result to run follow-up work only on a real change.
            return true;
        }

    }
}

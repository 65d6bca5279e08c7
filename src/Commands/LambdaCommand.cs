/*
 * A command built from delegates: the Execute action is required and a null one is rejected at
 * construction, while the CanExecute predicate is optional.
 */
using System;
using LabelsMaker.Commands.Base;

namespace LabelsMaker.Commands
{
    internal class LambdaCommand : Command
    {
        private readonly Action<object> _Execute;
        private readonly Func<object,bool> _CanExecute;

        public LambdaCommand(Action<object> Execute, Func<object, bool>? CanExecute = null)
        {
            _Execute = Execute ?? throw new ArgumentNullException(nameof(Execute));
            _CanExecute = CanExecute;
        }
        /// <summary>
        /// With no predicate the null-coalescing falls back to true, so a command built from an
        /// action alone is enabled for any parameter.
        /// </summary>
        public override bool CanExecute(object? parameter) => _CanExecute?.Invoke(parameter)??true;
         
        public override void Execute(object? parameter) => _Execute(parameter); 
    }
}

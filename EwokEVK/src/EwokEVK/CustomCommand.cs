using System;
using System.Windows.Input;

namespace EwokEVK
{
    /// <summary>
    /// A routed command whose owner can ask the bound controls to query CanExecute again.
    /// </summary>
    public class CustomCommand : RoutedUICommand
    {
        public CustomCommand(string name, Type ownerType)
            : base(name, name, ownerType)
        {
        }

        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}

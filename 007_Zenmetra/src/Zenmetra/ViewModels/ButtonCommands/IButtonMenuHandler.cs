/*
 * Contract for handling a button menu item click, identified by ButtonId.
 */
namespace Zenmetra.ViewModels.ButtonCommands
{
    internal interface IButtonMenuHandler
    {
        void ButtonMenuItemClickCommandExecute(ButtonId buttonId);
    }
}

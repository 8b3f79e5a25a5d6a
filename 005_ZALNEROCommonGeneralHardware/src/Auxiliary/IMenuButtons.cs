/*
 * Manages MenuItemCount menu buttons by index. Text, enabled state and an active marker are set
 * per button, or all texts at once through an array.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public interface IMenuButtons
    {
        int MenuItemCount { get; }

        void SetMenuButtonContent(int index, string text, bool enabled);
        void SetMenuButtonsContent(string[] texts);
        string GetMenuButtonContent(int index);
        void EnableMenuButton(int index);
        void DisableMenuButton(int index);
        void MenuButtonActivated(int index, bool isActiv);
    }
}

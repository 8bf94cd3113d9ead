namespace Velrolia.CodyCross.Controller.Keyboard
{
    /// <summary>
    /// Receives the keyboard's clicks: a letter, or an empty key for backspace.
    /// </summary>
    public interface IKeyboardKeyClickHandler
    {
        void OnKeyBoardKeyClick(string key);
    }
}

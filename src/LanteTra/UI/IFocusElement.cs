/*
 * A focusable element: it switches focus, inserts a string, updates its input and returns its
 * Element.
 */
namespace LanteTra.UI
{
    public interface IFocusElement
    {
        void SetFocus(bool focusEnable);
        void InsertString(string insStr);
        void UpdateInput();
        Element Element();
    }
}

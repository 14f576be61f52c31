/*
 * Keyboard handler for the browser that shows the login view. Before the browser handles a key, it
 * swallows a Backspace key-down whenever the view reports that no editable element has focus.
 * Every other key, and every later key event, passes through unhandled.
 */
using CefSharp;


namespace Zensania.SOLVETRA.PCS
{
    internal class LoginKeyboardHandler : IKeyboardHandler
    {
        internal LoginKeyboardHandler(LoginView view)
        {
            View = view;
        }

        internal LoginView View { get; private set; }

        public bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            // Returning true marks the event handled, so the browser never acts on that Backspace.
            if ((windowsKeyCode == (int)System.Windows.Forms.Keys.Back) && (type == KeyType.RawKeyDown) && (!View.HasEditableElementFocus))                    // [windowskeyCode == 8] = [VK_BACK]
                return true;

            return false;
        }

        public bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            return false;
        }
    }
}

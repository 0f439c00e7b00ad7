using System.Runtime.InteropServices;

namespace KeyBoardTestUtility.Helpers;

/// <summary>
/// A global low-level keyboard hook. It names each key as KeyPage.xaml does, less "VKCODE_",
/// and consumes the key, so that typing acts only on the display.
/// </summary>
public static class KeyboardHockHelpers
{
    private const int WH_KEYBOARD_LL = 13;
    private const int WM_KEYDOWN = 0x100;
    private const int WM_KEYUP = 0x101;
    private const int WM_SYSKEYDOWN = 0x104;
    private const int WM_SYSKEYUP = 0x105;
    private const uint LLKHF_EXTENDED = 0x01;

    // The codes whose extended key the layout names with "_EX": the numeric-pad Enter, the
    // separate arrow and Ins/Del/Home/End/PgUp/PgDn keys, and PrtSc.
    private static readonly HashSet<uint> ExtendedNames = new HashSet<uint> { 13, 33, 34, 35, 36, 37, 38, 39, 40, 44, 45, 46 };

    private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

    // Windows calls this delegate: the field keeps it from being collected.
    private static readonly LowLevelKeyboardProc Procedure = HookCallback;
    private static IntPtr hookId = IntPtr.Zero;

    public static event EventHandler<KeyPressedEventArgs>? KeyDownEventHandler;
    public static event EventHandler<KeyPressedEventArgs>? KeyUpEventHandler;

    public class KeyPressedEventArgs : EventArgs
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct KBDLLHOOKSTRUCT
    {
        public uint vkCode;
        public uint scanCode;
        public uint flags;
        public uint time;
        public IntPtr dwExtraInfo;
    }

    public static void Start()
    {
        hookId = SetWindowsHookEx(WH_KEYBOARD_LL, Procedure, GetModuleHandle(null), 0);
    }

    public static void Stop()
    {
        UnhookWindowsHookEx(hookId);
        hookId = IntPtr.Zero;
    }

    internal static IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
    {
        if (nCode < 0)
        {
            return CallNextHookEx(hookId, nCode, wParam, lParam);
        }
        KBDLLHOOKSTRUCT key = Marshal.PtrToStructure<KBDLLHOOKSTRUCT>(lParam);
        string name = key.vkCode.ToString();
        if ((key.flags & LLKHF_EXTENDED) != 0 && ExtendedNames.Contains(key.vkCode))
        {
            name += "_EX";
        }
        int message = (int)wParam;
        if (message == WM_KEYDOWN || message == WM_SYSKEYDOWN)
        {
            KeyDownEventHandler?.Invoke(name, new KeyPressedEventArgs());
        }
        else if (message == WM_KEYUP || message == WM_SYSKEYUP)
        {
            KeyUpEventHandler?.Invoke(name, new KeyPressedEventArgs());
        }
        // The key goes no further: Space or Enter must not click the focused Clear button, nor
        // Win open the Start menu.
        return 1;
    }

    [DllImport("user32.dll")]
    private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

    [DllImport("user32.dll")]
    private static extern bool UnhookWindowsHookEx(IntPtr hhk);

    [DllImport("user32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr GetModuleHandle(string? lpModuleName);
}

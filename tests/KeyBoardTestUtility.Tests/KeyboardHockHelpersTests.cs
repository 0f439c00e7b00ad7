using System.Runtime.InteropServices;

using KeyBoardTestUtility.Helpers;

using Xunit;

namespace KeyBoardTestUtility.Tests;

public class KeyboardHockHelpersTests
{
    // Calls the hook procedure as Windows does, subscribed as KeyPage is, and returns what it
    // answered and the names that the two events carried.
    private static (IntPtr Result, string? Down, string? Up) Send(int message, uint vkCode, uint flags)
    {
        string? down = null;
        string? up = null;
        EventHandler<KeyboardHockHelpers.KeyPressedEventArgs> onDown = (sender, e) => down = sender?.ToString();
        EventHandler<KeyboardHockHelpers.KeyPressedEventArgs> onUp = (sender, e) => up = sender?.ToString();
        // KBDLLHOOKSTRUCT: vkCode, scanCode, flags, time, then dwExtraInfo at offset 16.
        IntPtr data = Marshal.AllocHGlobal(24);
        KeyboardHockHelpers.KeyDownEventHandler += onDown;
        KeyboardHockHelpers.KeyUpEventHandler += onUp;
        try
        {
            Marshal.WriteInt32(data, 0, (int)vkCode);
            Marshal.WriteInt32(data, 4, 0);
            Marshal.WriteInt32(data, 8, (int)flags);
            Marshal.WriteInt32(data, 12, 0);
            Marshal.WriteIntPtr(data, 16, IntPtr.Zero);
            IntPtr result = KeyboardHockHelpers.HookCallback(0, message, data);
            return (result, down, up);
        }
        finally
        {
            KeyboardHockHelpers.KeyDownEventHandler -= onDown;
            KeyboardHockHelpers.KeyUpEventHandler -= onUp;
            Marshal.FreeHGlobal(data);
        }
    }

    [Theory]
    [InlineData(0x100, "65", null)]
    [InlineData(0x104, "65", null)]
    [InlineData(0x101, null, "65")]
    [InlineData(0x105, null, "65")]
    public void EachMessageRaisesItsEventAndConsumesTheKey(int message, string? down, string? up)
    {
        (IntPtr result, string? raisedDown, string? raisedUp) = Send(message, 65, 0);

        Assert.Equal(down, raisedDown);
        Assert.Equal(up, raisedUp);
        Assert.Equal((IntPtr)1, result);
    }

    [Theory]
    [InlineData(13u, 0u, "13")]
    [InlineData(13u, 1u, "13_EX")]
    [InlineData(163u, 1u, "163")]
    public void KeysAreNamedAsTheLayoutNamesThem(uint vkCode, uint flags, string name)
    {
        Assert.Equal(name, Send(0x100, vkCode, flags).Down);
    }
}

// Compile-only stand-in for the InputSimulator library (namespace WindowsInput), which no registry here
// serves: the members the PC Service Tool calls, so that it builds off Windows. It sends no input; on
// Windows the real package takes its place.
using System;

namespace WindowsInput.Native
{
    public enum VirtualKeyCode : ushort
    {
        TAB = 0x09,
        VK_D = 0x44,
        VK_E = 0x45,
        LWIN = 0x5B,
    }
}

namespace WindowsInput
{
    using WindowsInput.Native;

    public interface IKeyboardSimulator
    {
        IKeyboardSimulator KeyDown(VirtualKeyCode keyCode);
        IKeyboardSimulator KeyUp(VirtualKeyCode keyCode);
        IKeyboardSimulator KeyPress(VirtualKeyCode keyCode);
        IKeyboardSimulator Sleep(int millisecondsTimeout);
    }

    public class InputSimulator
    {
        public IKeyboardSimulator Keyboard => throw new PlatformNotSupportedException("Compile-only stand-in of InputSimulator");
    }
}

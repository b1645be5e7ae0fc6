// Stand-in for Microsoft.DirectX.DirectInput, the device API om polls for the mouse buttons and
// the modifier keys. It holds only what om calls and reads the X server's real pointer buttons
// (XQueryPointer) and keys (XQueryKeymap), so xdotool drives it under Xvfb.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX.DirectInput
{
    /// <summary>
    /// An enum in this stub, unlike DirectInput, where SystemGuid holds Guid fields that the Device
    /// constructor takes.
    /// </summary>
    public enum SystemGuid { Mouse, Keyboard }

    /// <summary>Keys by their X keysym.</summary>
    public enum Key
    {
        /// <summary>
        /// These values are X keysyms that Device.KeyCode turns into key codes, unlike DirectInput,
        /// whose Key members carry keyboard scan codes.
        /// </summary>
        LeftShift = 0xffe1, RightShift = 0xffe2,
        LeftControl = 0xffe3, RightControl = 0xffe4,
        LeftAlt = 0xffe9, RightAlt = 0xffea
    }

    public struct MouseState
    {
        private byte[] buttons;

        internal MouseState(byte[] buttons)
        {
            this.buttons = buttons;
        }

        /// <summary>0 left, 1 right, 2 middle; 0x80 while pressed.</summary>
        public byte[] GetMouseButtons()
        {
            return buttons;
        }
    }

    public class KeyboardState
    {
        private Device device;
        private byte[] keymap;

        internal KeyboardState(Device device, byte[] keymap)
        {
            this.device = device;
            this.keymap = keymap;
        }

        public bool this[Key key]
        {
            get
            {
                int code = device.KeyCode(key);
                return code != 0 && (keymap[code >> 3] & (1 << (code & 7))) != 0;
            }
        }
    }

    public class Device
    {
        private SystemGuid kind;
        private IntPtr display = IntPtr.Zero;

        public Device(SystemGuid kind)
        {
            this.kind = kind;
        }

        /// <summary>Opens the connection to the X server that the state is read from.</summary>
        public void Acquire()
        {
            if (display != IntPtr.Zero)
                return;
            display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero)
                throw new InvalidOperationException("No X display to acquire the " + kind + " from.");
        }

        public MouseState CurrentMouseState
        {
            get
            {
                IntPtr root, child;
                int rootX, rootY, x, y;
                uint mask;
                XQueryPointer(Acquired(), XDefaultRootWindow(display), out root, out child,
                    out rootX, out rootY, out x, out y, out mask);
                return new MouseState(new byte[] { Pressed(mask, 8), Pressed(mask, 10), Pressed(mask, 9) });
            }
        }

        public KeyboardState GetCurrentKeyboardState()
        {
            byte[] keymap = new byte[32];
            XQueryKeymap(Acquired(), keymap);
            return new KeyboardState(this, keymap);
        }

        internal int KeyCode(Key key)
        {
            return XKeysymToKeycode(display, (IntPtr)(int)key);
        }

        private static byte Pressed(uint mask, int bit)
        {
            return (byte)((mask & (1u << bit)) != 0 ? 0x80 : 0);
        }

        private IntPtr Acquired()
        {
            if (display == IntPtr.Zero)
                throw new InvalidOperationException("The " + kind + " is not acquired.");
            return display;
        }

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11")]
        private static extern bool XQueryPointer(IntPtr display, IntPtr window, out IntPtr root, out IntPtr child,
            out int rootX, out int rootY, out int x, out int y, out uint mask);
        [DllImport("libX11")]
        private static extern int XQueryKeymap(IntPtr display, byte[] keys);
        [DllImport("libX11")]
        private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
    }
}

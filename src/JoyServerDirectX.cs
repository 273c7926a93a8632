/*
 * Reads XInput controllers for the joystick service by polling XInputGetState for each user slot
 * and translating each pad into the service's input codes. Only slots that answer with success are
 * counted. JoyServerDirectX1 binds the call to xinput1_4.dll. JoyServerDirectX2 overrides GetState
 * to bind the same entry point in xinput9_1_0.dll, so the translation code is shared and only the
 * library differs. A library that cannot be loaded raises DllNotFoundException, which the base
 * read loop treats as no joystick.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace EmulatorFrontend
{
    /// <summary>
    /// XInput 手柄驱动 (xinput1_4.dll)
    /// User indexes 0 to min(MaxJoystickCount, 4) - 1. The D-pad, or the left stick past a
    /// third of its range, gives the four directions; A, B, X, Y, LB, RB, Back, Start, LS and RS
    /// give B1 to B10.
    /// </summary>
    public class JoyServerDirectX1 : JoyServer
    {
        /// <summary>
        /// Sequential layout keeps the fields in the order in which XInput writes them, so this
        /// struct and XINPUT_STATE must match the native layout field for field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected struct XINPUT_GAMEPAD
        {
            public ushort wButtons;
            public byte bLeftTrigger;
            public byte bRightTrigger;
            public short sThumbLX;
            public short sThumbLY;
            public short sThumbRX;
            public short sThumbRY;
        }

        [StructLayout(LayoutKind.Sequential)]
        protected struct XINPUT_STATE
        {
            public uint dwPacketNumber;
            public XINPUT_GAMEPAD Gamepad;
        }

        private const int ERROR_SUCCESS = 0;
        /// <summary>
        /// 32767 / 3 is 10922, so a stick value above 10922 or below -10922 counts as a direction.
        /// </summary>
        private const int THUMB_THRESHOLD = 32767 / 3;
        private const ushort DPAD_UP = 0x0001, DPAD_DOWN = 0x0002, DPAD_LEFT = 0x0004, DPAD_RIGHT = 0x0008;
        /// <summary>
        /// The button masks of B1 to B10.
        /// </summary>
        private static readonly ushort[] ButtonMasks = { 0x1000, 0x2000, 0x4000, 0x8000, 0x0100, 0x0200, 0x0020, 0x0010, 0x0040, 0x0080 };

        [DllImport("xinput1_4.dll", EntryPoint = "XInputGetState")]
        private static extern int XInputGetState(int dwUserIndex, ref XINPUT_STATE pState);

        public JoyServerDirectX1(JoystickInfodef info, Window outputWindow) : base(info, outputWindow)
        {
        }

        protected virtual int GetState(int dwUserIndex, ref XINPUT_STATE pState)
        {
            return XInputGetState(dwUserIndex, ref pState);
        }

        protected override int ReadJoysticks(List<int> PressedCodes)
        {
            int count = 0;
            // With MaxJoystickCount 2, slots 0 and 1 are read; with 6 the loop stops at slot 3,
            // since XInput has four slots.
            for (int i = 0; i < Math.Min(Info.MaxJoystickCount, 4); i++)
            {
                XINPUT_STATE state = new XINPUT_STATE();
                // Any nonzero return, such as for an empty slot, skips that slot without adding
                // codes or counting it.
                if (GetState(i, ref state) != ERROR_SUCCESS)
                    continue;
                count++;

                XINPUT_GAMEPAD pad = state.Gamepad;
                // The D-pad and the stick are ORed, so pressing both adds JOY_UP once per pad; two
                // pads held up add it twice.
                if ((pad.wButtons & DPAD_UP) != 0 || pad.sThumbLY > THUMB_THRESHOLD)
                    PressedCodes.Add(JOY_UP);
                if ((pad.wButtons & DPAD_DOWN) != 0 || pad.sThumbLY < -THUMB_THRESHOLD)
                    PressedCodes.Add(JOY_DOWN);
                if ((pad.wButtons & DPAD_LEFT) != 0 || pad.sThumbLX < -THUMB_THRESHOLD)
                    PressedCodes.Add(JOY_LEFT);
                if ((pad.wButtons & DPAD_RIGHT) != 0 || pad.sThumbLX > THUMB_THRESHOLD)
                    PressedCodes.Add(JOY_RIGHT);
                for (int n = 0; n < ButtonMasks.Length; n++)
                {
                    if ((pad.wButtons & ButtonMasks[n]) != 0)
                        PressedCodes.Add(JOY_BUTTON + n + 1);
                }
            }
            return count;
        }
    }

    /// <summary>
    /// XInput 手柄驱动 (xinput9_1_0.dll)
    /// The same read through the XInput that every Windows since Vista has.
    /// </summary>
    public class JoyServerDirectX2 : JoyServerDirectX1
    {
        /// <summary>
        /// This hides the base class's import of the same name, so the override below binds to this
        /// library.
        /// </summary>
        [DllImport("xinput9_1_0.dll", EntryPoint = "XInputGetState")]
        private static extern int XInputGetState(int dwUserIndex, ref XINPUT_STATE pState);

        public JoyServerDirectX2(JoystickInfodef info, Window outputWindow) : base(info, outputWindow)
        {
        }

        protected override int GetState(int dwUserIndex, ref XINPUT_STATE pState)
        {
            return XInputGetState(dwUserIndex, ref pState);
        }
    }
}

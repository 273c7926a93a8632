using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace EmulatorFrontend
{
    /// <summary>
    /// winmm 手柄驱动
    /// joyGetPosEx for ids 0 to MaxJoystickCount - 1. X and Y past a third of their range from
    /// the centre, and the POV hat, give the four directions; button bit n gives B(n+1).
    /// </summary>
    public class JoyServerOther : JoyServer
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct JOYINFOEX
        {
            public int dwSize;
            public int dwFlags;
            public int dwXpos;
            public int dwYpos;
            public int dwZpos;
            public int dwRpos;
            public int dwUpos;
            public int dwVpos;
            public int dwButtons;
            public int dwButtonNumber;
            public int dwPOV;
            public int dwReserved1;
            public int dwReserved2;
        }

        private const int JOYERR_NOERROR = 0;
        private const int JOY_RETURNALL = 0xFF;
        private const int JOY_POVCENTERED = 0xFFFF;
        // Axes are read in winmm's default range of 0 to 65535.
        private const int AXIS_CENTER = 32767;
        private const int AXIS_THRESHOLD = 65535 / 3;

        [DllImport("winmm.dll", EntryPoint = "joyGetPosEx")]
        private static extern int joyGetPosEx(int uJoyID, ref JOYINFOEX pji);

        public JoyServerOther(JoystickInfodef info, Window outputWindow) : base(info, outputWindow)
        {
        }

        protected override int ReadJoysticks(List<int> PressedCodes)
        {
            int count = 0;
            for (int i = 0; i < Info.MaxJoystickCount; i++)
            {
                JOYINFOEX ji = new JOYINFOEX();
                ji.dwSize = Marshal.SizeOf(typeof(JOYINFOEX));
                ji.dwFlags = JOY_RETURNALL;
                if (joyGetPosEx(i, ref ji) != JOYERR_NOERROR)
                    continue;
                count++;

                // The POV hat is in hundredths of a degree clockwise from up; diagonals give
                // two directions.
                int pov = ji.dwPOV;
                Boolean povOn = pov != JOY_POVCENTERED;
                if (ji.dwYpos < AXIS_CENTER - AXIS_THRESHOLD || (povOn && (pov > 27000 || pov < 9000)))
                    PressedCodes.Add(JOY_UP);
                if (ji.dwYpos > AXIS_CENTER + AXIS_THRESHOLD || (povOn && pov > 9000 && pov < 27000))
                    PressedCodes.Add(JOY_DOWN);
                if (ji.dwXpos < AXIS_CENTER - AXIS_THRESHOLD || (povOn && pov > 18000))
                    PressedCodes.Add(JOY_LEFT);
                if (ji.dwXpos > AXIS_CENTER + AXIS_THRESHOLD || (povOn && pov > 0 && pov < 18000))
                    PressedCodes.Add(JOY_RIGHT);
                for (int n = 0; n < 32; n++)
                {
                    if ((ji.dwButtons & (1 << n)) != 0)
                        PressedCodes.Add(JOY_BUTTON + n + 1);
                }
            }
            return count;
        }
    }
}

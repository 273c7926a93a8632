using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace EmulatorFrontend
{
    /// <summary>
    /// 手柄配置信息
    /// The joystick node of config.xml, filled by Config.GetJoystickInfo.
    /// </summary>
    public class JoystickInfodef
    {
        public Boolean Available;
        /// <summary>
        /// 0: JoyServerDirectX1, 1: JoyServerDirectX2, any other: JoyServerOther
        /// </summary>
        public int DriverType;
        public int MaxJoystickCount;
        /// <summary>
        /// Milliseconds an input is held before it repeats.
        /// </summary>
        public int timeautodelay;
        /// <summary>
        /// Seconds the close-game keys are held before the game is closed.
        /// </summary>
        public float timespan;
        public Boolean IsCombo;
        /// <summary>
        /// Milliseconds between two reads of the joysticks.
        /// </summary>
        public int PeriodTime;
        public Dictionary<int, Key> Joystick2KeyboardDict;
        public JoystickPressedKeyClass JoystickPressedKey;
    }

    /// <summary>
    /// 关闭游戏的手柄按键
    /// The inputs that close a running game: all of them at once when isCombo is true, else any
    /// one of them.
    /// </summary>
    public class JoystickPressedKeyClass
    {
        private List<int> KeyCodeList = new List<int>();
        private Boolean isCombo;

        /// <summary>
        /// names: input names separated by commas, such as "B7,B8".
        /// </summary>
        public JoystickPressedKeyClass(String names, Boolean isCombo)
        {
            foreach (var s in names.Split(','))
            {
                if (s.Trim().Length > 0)
                {
                    KeyCodeList.Add(JoyServer.String2JoystickCode(s));
                }
            }
            this.isCombo = isCombo;
        }

        /// <summary>
        /// PressedCodes: the codes of the inputs pressed now. Never true for an empty definition.
        /// </summary>
        public Boolean IsPressed(List<int> PressedCodes)
        {
            if (KeyCodeList.Count == 0)
            {
                return false;
            }
            if (isCombo)
            {
                return KeyCodeList.All(PressedCodes.Contains);
            }
            return KeyCodeList.Any(PressedCodes.Contains);
        }
    }
}

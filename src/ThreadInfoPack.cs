using System;

namespace EmulatorFrontend
{
    /// <summary>
    /// 启动游戏线程的参数
    /// What LaunchGame hands to Config.ThreadLaunchGame.
    /// </summary>
    public class ThreadInfoPack
    {
        /// <summary>
        /// Gets the launch report, which the window keeps for F11.
        /// </summary>
        public delegate void ResumeUIMethod(String strReturnInfo);

        public JoyServer Joystick;
        public GameNote gn;
        public ResumeUIMethod ResumeUI;
    }
}

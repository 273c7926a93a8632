using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace EmulatorFrontend
{
    /// <summary>
    /// 手柄服务
    /// Reads all joysticks on a background thread every PeriodTime ms through its driver, turns
    /// the inputs into the keys that the windows handle, and closes a running game when the
    /// close-game keys are held. JoystickCount is bound by the windows' status image.
    /// </summary>
    public abstract class JoyServer : INotifyPropertyChanged, IDisposable
    {
        public const int JOY_UP = 10;
        public const int JOY_DOWN = 11;
        public const int JOY_LEFT = 12;
        public const int JOY_RIGHT = 13;
        /// <summary>
        /// Button n (1 to 32) has the code JOY_BUTTON + n.
        /// </summary>
        public const int JOY_BUTTON = 100;

        public event PropertyChangedEventHandler PropertyChanged;

        protected JoystickInfodef Info;
        private volatile Window OutputWindow;
        private volatile Boolean isSendKeys = false;
        private volatile Boolean isDisposed = false;
        /// <summary>
        /// The running game while the close-game watcher is armed, else null.
        /// </summary>
        private GameNote KillGameNote = null;

        private int _JoystickCount = 0;
        public int JoystickCount
        {
            get { return _JoystickCount; }
            private set
            {
                if (_JoystickCount == value)
                    return;
                _JoystickCount = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("JoystickCount"));
            }
        }

        public JoyServer(JoystickInfodef info, Window outputWindow)
        {
            Info = info;
            OutputWindow = outputWindow;
            if (info.Available)
            {
                Thread ThreadRead = new Thread(ThreadReadJoystick);
                ThreadRead.IsBackground = true;
                ThreadRead.Start();
            }
        }

        /// <summary>
        /// Adds the code of every pressed input of every joystick to PressedCodes and returns
        /// how many joysticks answered, at most Info.MaxJoystickCount.
        /// </summary>
        protected abstract int ReadJoysticks(List<int> PressedCodes);

        /// <summary>
        /// 是否发送键值
        /// </summary>
        public void IsSendKeys(bool b)
        {
            isSendKeys = b;
        }

        public void SetOutputWindow(Window w)
        {
            OutputWindow = w;
        }

        /// <summary>
        /// Arms the close-game watcher for gn.
        /// </summary>
        public void KillProcess(GameNote gn)
        {
            Interlocked.Exchange(ref KillGameNote, gn);
        }

        public void StopKillProcess()
        {
            Interlocked.Exchange(ref KillGameNote, null);
        }

        public void Dispose()
        {
            isDisposed = true;
        }

        private void ThreadReadJoystick()
        {
            List<int> LastCodes = new List<int>();
            Dictionary<int, DateTime> PressedSince = new Dictionary<int, DateTime>();
            DateTime? KillPressedSince = null;

            while (!isDisposed)
            {
                List<int> PressedCodes = new List<int>();
                int count;
                try
                {
                    count = ReadJoysticks(PressedCodes);
                }
                catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
                {
                    // No driver on this system means no joystick.
                    count = 0;
                    PressedCodes.Clear();
                }
                JoystickCount = count;
                DateTime now = DateTime.Now;

                foreach (int code in PressedCodes)
                {
                    if (!LastCodes.Contains(code))
                    {
                        PressedSince[code] = now;
                        SendKey(code);
                    }
                    else if ((now - PressedSince[code]).TotalMilliseconds >= Info.timeautodelay)
                    {
                        SendKey(code);
                    }
                }
                LastCodes = PressedCodes;

                // The game is closed once, after the close-game keys have been held for
                // Info.timespan seconds without a break.
                if (KillGameNote != null && Info.JoystickPressedKey.IsPressed(PressedCodes))
                {
                    if (KillPressedSince == null)
                        KillPressedSince = now;
                    if ((now - KillPressedSince.Value).TotalSeconds >= Info.timespan)
                    {
                        KillPressedSince = null;
                        GameNote gn = Interlocked.Exchange(ref KillGameNote, null);
                        if (gn != null)
                            Config.ThreadCloseGame(gn);
                    }
                }
                else
                {
                    KillPressedSince = null;
                }

                Thread.Sleep(Info.PeriodTime);
            }
        }

        /// <summary>
        /// Raises PreviewKeyDown on the output window, so that its OnPreviewKeyDown handles the
        /// joystick as it handles the keyboard.
        /// </summary>
        private void SendKey(int code)
        {
            Key key;
            if (!isSendKeys || !Info.Joystick2KeyboardDict.TryGetValue(code, out key) || key == Key.None)
                return;

            Window w = OutputWindow;
            w.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A window that has been closed has no source any more.
                PresentationSource source = PresentationSource.FromVisual(w);
                if (source == null)
                    return;
                KeyEventArgs args = new KeyEventArgs(Keyboard.PrimaryDevice, source, 0, key);
                args.RoutedEvent = Keyboard.PreviewKeyDownEvent;
                w.RaiseEvent(args);
            }));
        }

        /// <summary>
        /// One input name of config.xml to its code, ignoring case and blanks: UP, DOWN, LEFT,
        /// RIGHT, and B1 to B32. Any other text gives 1, the code that Config maps to Key.None.
        /// </summary>
        public static int String2JoystickCode(String name)
        {
            String str = name.Trim().ToUpperInvariant();
            switch (str)
            {
                case "UP":
                    return JOY_UP;
                case "DOWN":
                    return JOY_DOWN;
                case "LEFT":
                    return JOY_LEFT;
                case "RIGHT":
                    return JOY_RIGHT;
            }
            int n;
            if (str.StartsWith("B") && int.TryParse(str.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out n) && n >= 1 && n <= 32)
            {
                return JOY_BUTTON + n;
            }
            return 1;
        }
    }
}

using System;
using System.Windows;
using System.Windows.Media;

namespace EmulatorFrontend
{
    /// <summary>
    /// 游戏加载提示窗口
    /// Covers the primary screen with the game's name while the emulator starts. It closes
    /// itself once it loses the foreground, to the emulator or to the main window again.
    /// </summary>
    public partial class LoadingWindow : Window
    {
        public LoadingWindow(GameNote gn)
        {
            InitializeComponent();

            Left = 0;
            Top = 0;
            Width = SystemParameters.PrimaryScreenWidth;
            Height = SystemParameters.PrimaryScreenHeight;

            txtblkGameName.Text = gn.ToString();
            txtblkGameName.FontFamily = new FontFamily(Config.LoadingWindowFontName);
            txtblkGameName.FontSize = Config.LoadingWindowFontSize;
            txtblkGameName.Foreground = new SolidColorBrush(Config.LoadingWindowFontColor);
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            Close();
        }
    }
}

using System.Windows;

namespace EmulatorFrontend
{
    /// <summary>
    /// 启动画面
    /// Shown while the game lists load; the main window closes it in its Window_Loaded.
    /// </summary>
    public partial class IniWindow : Window
    {
        public IniWindow()
        {
            InitializeComponent();
        }
    }
}

/*
 * Shows the program name and version from the string resources, picking the Chinese or English
 * name by the same setting as the game list, and closes the window on the first key press or mouse
 * button press.
 */
using System.Windows;
using System.Windows.Input;

namespace EmulatorFrontend
{
    /// <summary>
    /// 关于窗口
    /// The program's name and version; any key press or mouse click closes it.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();

            if (!Config.GameListEnglish)
                txtblkAppName.Text = Properties.Resources.AppChineseName;
            else
                txtblkAppName.Text = Properties.Resources.AppEnglishName;
            txtblkVersion.Text = Properties.Resources.VersionString;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            Close();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Close();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace EmulatorFrontend
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// Shows the splash window, and once it has painted loads the game lists, builds one list
    /// per game class and opens the main window of the configured theme.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            IniWindow iniWindow = new IniWindow();
            iniWindow.ContentRendered += (s, args) => ShowMainWindow(iniWindow);
            iniWindow.Show();
        }

        private void ShowMainWindow(IniWindow iniWindow)
        {
            List<GameNoteLite> gamelist = RomFileOperation.LoadGameList(Config.GameListXmlFileList);

            // One list per game class, in class order. The most-played list (id -1) is filled
            // by Config's constructor.
            List<GameNoteLite>[] lists = new List<GameNoteLite>[Config.GameClass.Count];
            for (int i = 0; i < lists.Length; i++)
            {
                int id = Config.GameClass.GetID(i);
                IEnumerable<GameNoteLite> q = gamelist.Where(gn => gn.Type == id);
                if (Config.GameListSort == 0)
                    q = q.OrderBy(gn => gn.EnglishName);
                else
                    q = q.OrderBy(gn => gn.ChineseName);
                lists[i] = q.ToList();
            }
            Config cfg = new Config(gamelist, lists);

            if (Config.ThemeIndex == 1)
            {
                BWSThemeMainWindow window = new BWSThemeMainWindow();
                window.cfg = cfg;
                window.iniWindow = iniWindow;
                window.Show();
            }
            else
            {
                MainWindow window = new MainWindow();
                window.cfg = cfg;
                window.iniWindow = iniWindow;
                window.Show();
            }
        }
    }
}

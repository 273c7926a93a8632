/*
 * Runs the front end's main window. The constructor picks a joystick driver and applies window
 * settings from Config. Window_Loaded styles the controls, builds the game list item template from
 * XAML text, binds the list and info labels to the tab control, starts the animations and starts a
 * loader thread. Keys and double-clicks move through tabs and games, launch a game, or open setup,
 * about, debug and exit dialogs. Each selection is pushed onto a shared stack for ThreadLoadImage,
 * which loads art off the UI thread and hands it back through the Dispatcher. A launch hides or
 * disables the window until the launch thread calls ResumeUI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;

namespace EmulatorFrontend
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Joystick server chosen by Config.JoystickInfo.DriverType. IsSendKeys turns its key
        /// sending off around the setup, debug and about dialogs and during a launch. Its
        /// JoystickCount drives the status icon.
        /// </summary>
        public JoyServer myjoystick;
        /// <summary>
        /// Must be assigned before Window_Loaded runs, which reads ListboxItemsArr from it;
        /// LaunchGame also calls RefreshHotGames on it.
        /// </summary>
        public Config cfg;
        /// <summary>
        /// Closed at the end of Window_Loaded, so it must be set by the time the window loads.
        /// </summary>
        public IniWindow iniWindow;

        /// <summary>
        /// Slideshow storyboard built by StartPictureAnimation. Selection changes, the loader
        /// thread, launches and the exit dialog pause and resume it. The status text storyboard is
        /// separate and is not stored.
        /// </summary>
        private Storyboard board;

        /// <summary>
        /// Runs ThreadLoadImage for the life of the window; Window_Closing aborts it, since the
        /// loop never ends on its own.
        /// </summary>
        private Thread ThreadIO;
        /// <summary>
        /// Text shown by F11. The loader thread appends video errors to it and ResumeUI replaces it
        /// with the launch result, so every access goes through ConsoleInfoLock.
        /// </summary>
        private string ConsoleInfo = "";
        private readonly object ConsoleInfoLock = new object();
        /// <summary>
        /// Wakes the loader once per Set. Several Sets before the loader waits again collapse into
        /// one wake, which is enough because the loader only takes the newest selection.
        /// </summary>
        private AutoResetEvent ThreadAutoEvent = new AutoResetEvent(false);
        /// <summary>
        /// Selections waiting for the loader, newest on top, locked on the stack itself. If A, B
        /// and C are selected before the loader wakes, it pops C and clears A and B, so fast
        /// scrolling loads only the last game.
        /// </summary>
        private Stack<GameNoteLite> ThreadSharedStack = new Stack<GameNoteLite>();

        public MainWindow()
        {
            // Must run first: the named elements used below exist only after the XAML is loaded.
            this.InitializeComponent();

            // DriverType 0 selects JoyServerDirectX1, 1 selects JoyServerDirectX2, and any other
            // value selects JoyServerOther. Each receives this window.
            if (Config.JoystickInfo.DriverType == 0)
                myjoystick = new JoyServerDirectX1(Config.JoystickInfo,this);
            else if (Config.JoystickInfo.DriverType == 1)
                myjoystick = new JoyServerDirectX2(Config.JoystickInfo,this);
            else
                myjoystick = new JoyServerOther(Config.JoystickInfo, this);

            Icon = Config.LoadWindowIcon();

            // The whole-window scan line mask wins. The mask is applied to ImageGrid only when the
            // window-wide option is off.
            if (Config.WindowScanLine)
                this.OpacityMask = Config.GetScanLineBrush();
            else if (Config.ImageScanLine)
                ImageGrid.OpacityMask = Config.GetScanLineBrush();

            // Only the logo row (0) and status bar row (3) get fixed pixel heights; the other rows
            // keep their XAML sizing.
            WindowMainGrid.RowDefinitions[0].Height = new GridLength(Config.LogoHeight, GridUnitType.Pixel);
            WindowMainGrid.RowDefinitions[3].Height = new GridLength(Config.StatusBarHeight, GridUnitType.Pixel);

            // Star units make the left and right columns share space in proportion; for example 1
            // and 2 give the right column twice the left one's share.
            GameGrid.ColumnDefinitions[0].Width = new GridLength(Config.LeftWindowWidth, GridUnitType.Star);
            GameGrid.ColumnDefinitions[2].Width = new GridLength(Config.RightWindowWidth, GridUnitType.Star);

            // WindowState 1 maximizes, 2 goes borderless full screen through SetFullScreen, and
            // any other value leaves a normal window.
            if (Config.WindowState == 1)
                WindowState = System.Windows.WindowState.Maximized;
            else if (Config.WindowState == 2)
                SetFullScreen();
            else
                WindowState = System.Windows.WindowState.Normal;
            
            // For maximized or full screen modes the cursor is sent to the right edge at half
            // screen height, the same position HideUI uses before a launch.
            if (Config.WindowState  != 0)
                Config.SetMousePos(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight / 2);

            Config.SetMouse();
        }

        /// <summary>
        /// The window is set to Normal first, because resizing a maximized window does not take
        /// effect. It is then made borderless and sized to the primary screen.
        /// </summary>
        private void SetFullScreen()
        {   //首先设置窗口不是最大化，否则会出BUG
            WindowState = System.Windows.WindowState.Normal;
            WindowStyle = System.Windows.WindowStyle.None;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            Width = SystemParameters.PrimaryScreenWidth;
            Height = SystemParameters.PrimaryScreenHeight;
            // Pins the window to the primary screen's top-left corner so it covers exactly that
            // screen.
            Left = 0;
            Top = 0;
        }

        /// <summary>
        /// Applies all Config styling, builds the list template, wires bindings and starts the
        /// animations and the loader thread. It also needs cfg and iniWindow to be set.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The title language follows GameListEnglish: English name when true, Chinese name
            // otherwise, each followed by the version string.
            if (!Config.GameListEnglish)
                Title = EmulatorFrontend.Properties.Resources.AppChineseName + " " + EmulatorFrontend.Properties.Resources.VersionString;
            else
                Title = EmulatorFrontend.Properties.Resources.AppEnglishName + " " + EmulatorFrontend.Properties.Resources.VersionString;
            ControlInfoTextBlk.Text = Config.ControlInfoText;

            // The bottom-right version text appears only in full screen mode (WindowState 2) with
            // FullscreenShowVersion on.
            if (Config.WindowState == 2 && Config.FullscreenShowVersion)
            {
                if (!Config.GameListEnglish)
                    downrightinfotxtblk.Text = EmulatorFrontend.Properties.Resources.AppChineseName + " " + EmulatorFrontend.Properties.Resources.VersionString;
                else
                    downrightinfotxtblk.Text = EmulatorFrontend.Properties.Resources.AppEnglishName + " " + EmulatorFrontend.Properties.Resources.VersionString;
            }

            myTab.ItemHeight = Config.TabHeight;
            myTab.Height = Config.TabHeight;
            myTab.FontName = Config.TabFontName;
            myTab.TabFontSize = Config.TabFontSize;
            myTab.selectedforegroundclr = Config.TabFontSelectedColor;
            myTab.unselectedforegroundclr = Config.TabFontUnselectedColor;

            GameListBox.Foreground = new System.Windows.Media.SolidColorBrush(Config.GameListFontUnselectedColor);
            GameListBox.FontSize = Config.GameListFontSize;
            GameListBox.FontFamily = new FontFamily(Config.GameListFontName);

            string str;

            // The list item template is assembled as XAML text so the item height, selected text
            // color and optional zoom animation from Config can be spliced in. A DataTrigger on
            // the ancestor ListBoxItem's IsSelected recolors the selected item's text and gives it
            // the selecteditem.png background.
            str = "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\r\n" +
                         "                              xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"> \r\n" +
                         "                         <Border x:Name=\"Bd\" Background=\"Transparent\" Padding=\"5,2,5,2\" Height=\"" + Config.GameListItemHeight.ToString() + "\" Width=\"{Binding Path=ActualWidth, ElementName=GameListBox}\">\r\n" +
                         "                             <TextBlock x:Name=\"txtblk\" Text=\"{Binding}\"  VerticalAlignment=\"Center\" RenderTransformOrigin=\"0,0.6\">\r\n" +
                         "                                 <TextBlock.RenderTransform>\r\n" +
                         "                                     <ScaleTransform x:Name=\"txtScaleTransform\" />\r\n" +
                         "                                 </TextBlock.RenderTransform>                                        \r\n" +
                         "                             </TextBlock>\r\n" +
                         "                         </Border>\r\n" +
                         "                         <DataTemplate.Triggers>\r\n" +
                         "                             <DataTrigger Binding=\"{Binding IsSelected,RelativeSource={RelativeSource AncestorType={x:Type ListBoxItem}, Mode=FindAncestor}}\"  Value=\"True\" >\r\n" +
                         "                                 <Setter TargetName=\"txtblk\" Property=\"Foreground\" Value=\"" + Config.GameListFontSelectedColor.ToString() + "\" />\r\n" +
                         "                                 <Setter Property=\"Background\" TargetName=\"Bd\">\r\n" +
                         "                                     <Setter.Value>\r\n" +
                         "                                         <ImageBrush ImageSource=\"Resources/selecteditem.png\" Viewport=\"0,0,1,1\">\r\n" +
                         "                                         </ImageBrush>\r\n" +
                         "                                     </Setter.Value>\r\n" +
                         "                                 </Setter>";
            // The zoom runs only when ListTextAmplifier is above 1. It is inserted inside the
            // still-open True trigger, which is closed just after. Invariant culture writes 1.5 as
            // "1.5", never "1,5", so the XAML parser can read it.
            if (Config.ListTextAmplifier > 1)
                str += "<DataTrigger.EnterActions>\r\n" +
                       "                         <BeginStoryboard>\r\n" +
                       "                             <Storyboard>\r\n" +
                       "                                 <DoubleAnimation Storyboard.TargetName=\"txtScaleTransform\" Storyboard.TargetProperty=\"ScaleX\" From=\"1\" To=\"" + Config.ListTextAmplifier.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\" Duration=\"0:0:0.2\" />\r\n" +
                       "                                 <DoubleAnimation Storyboard.TargetName=\"txtScaleTransform\" Storyboard.TargetProperty=\"ScaleY\" From=\"1\" To=\"" + Config.ListTextAmplifier.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\" Duration=\"0:0:0.2\" />\r\n" +
                       "                             </Storyboard>\r\n" +
                       "                         </BeginStoryboard> \r\n" +
                       "                </DataTrigger.EnterActions>";
            str += "</DataTrigger>";

            // When an item is deselected, its RenderTransform is replaced with a fresh identity
            // ScaleTransform. Otherwise the zoomed scale held at the end of the enter animation
            // would stay after deselection.
            if (Config.ListTextAmplifier > 1)
                str += "<DataTrigger Binding=\"{Binding IsSelected,RelativeSource={RelativeSource AncestorType={x:Type ListBoxItem}, Mode=FindAncestor}}\"  Value=\"False\" >\r\n" +
                       "                     <Setter TargetName=\"txtblk\" Property=\"RenderTransform\">\r\n" +
                       "                         <Setter.Value>\r\n" +
                       "                             <ScaleTransform />\r\n" +
                       "                         </Setter.Value>\r\n" +
                       "                     </Setter>\r\n" +
                       "                 </DataTrigger>";

            str += "</DataTemplate.Triggers>\r\n" +
                   "         </DataTemplate>";
            // XamlReader.Load takes a stream, so the assembled text is encoded as UTF-8 bytes; the
            // parsed template replaces the list's item template.
            MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(str));
            GameListBox.ItemTemplate = (DataTemplate)System.Windows.Markup.XamlReader.Load(stream);

            txtblkChnName.FontFamily = new FontFamily(Config.RomInfoFontName);
            txtblkChnName.FontSize = Config.RomInfoFontSize;
            // One brush is shared by the three ROM info blocks, so all of them show the same
            // RomInfoFontColor.
            SolidColorBrush romInfoBrush=new SolidColorBrush();
            romInfoBrush.Color = Config.RomInfoFontColor;
            txtblkChnName.Foreground =romInfoBrush ;

            txtblkEngName.FontFamily = new FontFamily(Config.RomInfoFontName);
            txtblkEngName.FontSize = Config.RomInfoFontSize;
            txtblkEngName.Foreground = romInfoBrush;

            txtblkRomName.FontFamily = new FontFamily(Config.RomInfoFontName);
            txtblkRomName.FontSize = Config.RomInfoFontSize;
            txtblkRomName.Foreground = romInfoBrush;

            ControlInfoTextBlk.FontFamily = new FontFamily(Config.StatusbarFontName);
            ControlInfoTextBlk.FontSize = Config.StatusbarFontSize;
            // Same sharing for the status bar blocks: control info, ROM index and ROM count all
            // use StatusbarFontColor.
            SolidColorBrush statusbarBrush = new SolidColorBrush();
            statusbarBrush.Color = Config.StatusbarFontColor;
            ControlInfoTextBlk.Foreground = statusbarBrush;

            txtblkRomIndex.FontFamily = new FontFamily(Config.StatusbarFontName);
            txtblkRomIndex.FontSize = Config.StatusbarFontSize;
            txtblkRomIndex.Foreground = statusbarBrush;

            txtblkRomCount.FontFamily = new FontFamily(Config.StatusbarFontName);
            txtblkRomCount.FontSize = Config.StatusbarFontSize;
            txtblkRomCount.Foreground = statusbarBrush;

            downrightinfotxtblk.FontFamily = new FontFamily(Config.StatusbarFontName);

            SolidColorBrush backgroundBrush = new SolidColorBrush();
            // Black background whose alpha comes from WindowAlphaChannel; for example 128 gives
            // roughly half-transparent black and 255 gives solid black.
            backgroundBrush.Color = System.Windows.Media.Color.FromArgb(Config.WindowAlphaChannel, 0, 0, 0);
            WindowMainGrid.Background = backgroundBrush;

            Line1Border.Background = new SolidColorBrush(Config.Line1Color);
            GameListBorder.BorderBrush = new SolidColorBrush(Config.Line2Color);
            SnapBorder.BorderBrush = new SolidColorBrush(Config.Line2Color);
            GameInfoBorder.BorderBrush = new SolidColorBrush(Config.Line2Color);

            // The video player is muted unless VideoHasSound is set.
            MEPlayer.IsMuted=!Config.VideoHasSound;
            
            // In full screen mode the window is pinned back to the top edge if it has moved off
            // it.
            if (Top != 0 && Config.WindowState == 2)
                Top = 0;

            // Tabs are filled from cfg before the bindings below, which read myTab.SelectedItem.
            myTab.IniItems(cfg.ListboxItemsArr);
            // English mode drops GameInfoGrid row 2 and hides the Chinese name block, which is why
            // its binding below is skipped in that mode.
            if (Config.GameListEnglish)
            {
                GameInfoGrid.RowDefinitions.RemoveAt(2);
                txtblkChnName.Visibility = System.Windows.Visibility.Collapsed;
            }

            // The list's items are the tab control's selected item, so switching tabs swaps the
            // whole list. The resulting selection change then drives image loading.
            GameListBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("SelectedItem") { Source = myTab });

            // Each info label tracks the list's current selection through its own converter, so
            // the labels update without code here.
            txtblkRomName.SetBinding(TextBlock.TextProperty, new Binding("SelectedItem") { Source = GameListBox, Converter = new GameNoteToRomNameConverter() });
            txtblkEngName.SetBinding(TextBlock.TextProperty, new Binding("SelectedItem") { Source = GameListBox, Converter = new GameNoteToEnglishNameConverter() });
            if (!Config.GameListEnglish)
                txtblkChnName.SetBinding(TextBlock.TextProperty, new Binding("SelectedItem") { Source = GameListBox, Converter = new GameNoteToChineseNameConverter() });
            txtblkRomIndex.SetBinding(TextBlock.TextProperty, new Binding("SelectedIndex") { Source = GameListBox, Converter = new SelectedIndexToRomIndexConverter() });
            txtblkRomCount.SetBinding(TextBlock.TextProperty, new Binding("SelectedItem") { Source = myTab, Converter = new RomListToRomCountConverter() });
            // IsAsync keeps the joystick icon lookup off the UI thread's binding path; the count
            // comes from the joystick server.
            imgJoystickStatus.SetBinding(System.Windows.Controls.Image.SourceProperty, new Binding("JoystickCount") { IsAsync = true, Source = myjoystick, Converter = new JoystickCountToJoystickImageSourceConverter() });
            // StartPictureAnimation assigns board, which the selection handler, launches and the
            // loader thread later pause and resume.
            StartPictureAnimation();
            StartTextAnimation();

            // The loader starts only after the bindings are in place; it then idles until the
            // first selection change signals it.
            ThreadIO = new Thread(new ThreadStart(this.ThreadLoadImage));
            this.ThreadIO.Start(); 

            GameListBox.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.GameListBox_MouseDoubleClick);
            // Joystick key sending starts only once the window is fully set up.
            myjoystick.IsSendKeys(true);

            iniWindow.Close();

            this.Focus();
        }

        /// <summary>
        /// Preview handling sees keys before the focused list or tabs do. Each recognized key is
        /// marked Handled so those controls do not also act on it.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == System.Windows.Input.Key.Escape)
            {
                ChooseExit();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Left)
            {
                // Left passes true and Right passes false to SelectNext to move between tabs, each
                // with sound 3.
                myTab.SelectNext(true);
                Config.PlaySound(3, Config.isSound);
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                myTab.SelectNext(false);
                Config.PlaySound(3, Config.isSound);
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Down)
            {
                // Down and Up move one game; Next and Prior (Page Down and Page Up) move a page
                // with sound 1.
                GameListBox.SelectNext(true);
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Up)
            {
                GameListBox.SelectNext(false);
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Next)
            {
                GameListBox.SelectNextPage(true);
                Config.PlaySound(1, Config.isSound);
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Prior)
            {
                GameListBox.SelectNextPage(false);
                Config.PlaySound(1, Config.isSound);
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Return)
            {
                LaunchGame();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.F12)
            {
                // While the modal setup dialog is open, the mouse is restored and joystick key
                // sending is off; ShowDialog blocks until it closes, then both are put back. The
                // dialog gets the joystick server to work with.
                Config.PlaySound(1, Config.isSound);
                Config.RestoreMouse();
                Setup setup = new Setup();
                setup.Owner = this;
                setup.JoystickServer = myjoystick;
                myjoystick.IsSendKeys(false);
                setup.ShowDialog();
                myjoystick.IsSendKeys(true);
                Config.SetMouse();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.F11)
            {
                string info;
                // The text is copied under the lock because the loader thread may be appending to
                // it. When it is empty, F11 shows nothing.
                lock (ConsoleInfoLock)
                {
                    info = ConsoleInfo;
                }
                if (info.Length > 0)
                {
                    myjoystick.IsSendKeys(false);
                    Config.RestoreMouse();
                    System.Windows.MessageBox.Show(this, info, "调试信息");
                    Config.SetMouse();
                    myjoystick.IsSendKeys(true);
                }
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.F1)
            {
                // F1 opens the about dialog with the same mouse and joystick pattern as
                // ShowAbout_MouseDown.
                myjoystick.IsSendKeys(false);
                Config.RestoreMouse();
                ShowAbout();
                Config.SetMouse();
                myjoystick.IsSendKeys(true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// GameImage2's opacity cycles. With SlideFrequency 3, it holds at 1 until 3 s, fades to 0
        /// by 3.4 s, and stays there. From 6.4 s it fades back to 1 by 6.8 s, and then the
        /// storyboard repeats. The storyboard is kept in board so callers can pause it.
        /// </summary>
        private void StartPictureAnimation()
        {
            DoubleAnimation animation = new DoubleAnimation(1.0, 0.0, new Duration(TimeSpan.FromSeconds(0.4)));
            animation.BeginTime = TimeSpan.FromSeconds(Config.SlideFrequency);
            animation.FillBehavior = FillBehavior.HoldEnd;
            DoubleAnimation animation1 = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromSeconds(0.4)));
            animation1.BeginTime = TimeSpan.FromSeconds(Config.SlideFrequency * 2 + 0.4);
        
            System.Windows.Media.Animation.Storyboard.SetTarget(animation, GameImage2);
            System.Windows.Media.Animation.Storyboard.SetTarget(animation1, GameImage2);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(animation1, new PropertyPath(UIElement.OpacityProperty));

            board = new Storyboard();
            board.Children.Add(animation);
            board.Children.Add(animation1);
            board.RepeatBehavior = RepeatBehavior.Forever;
            board.Begin();
        }

        /// <summary>
        /// The control info text pulses between 0.7 and 1.0 opacity every 0.5 s, reversing each
        /// time, for as long as the window lives; this storyboard is never paused.
        /// </summary>
        private void StartTextAnimation()
        {
            DoubleAnimation animation = new DoubleAnimation(0.7, 1.0, new Duration(TimeSpan.FromSeconds(0.5)));
            System.Windows.Media.Animation.Storyboard.SetTarget(animation, ControlInfoTextBlk);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));

            Storyboard board = new Storyboard();
            board.Children.Add(animation);
            board.RepeatBehavior = RepeatBehavior.Forever;
            board.AutoReverse = true;
            board.Begin();
        }

        /// <summary>
        /// Plays the launch sound and calls LaunchGame, which makes its own check for an empty list
        /// or missing selection.
        /// </summary>
        private void GameListBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (GameListBox.Items.Count > 0 || GameListBox.SelectedIndex > 0)
            {
                Config.PlaySound(2, Config.isSound);
                LaunchGame();
            }
        }

        /// <summary>
        /// Returns without doing anything when nothing is selected or the list is empty.
        /// </summary>
        private void LaunchGame()
        {
            if (GameListBox.SelectedIndex < 0 || GameListBox.Items.Count == 0)
                return;

            Config.PlaySound(2, Config.isSound);
            GameNoteLite selectedGameNoteLite = GameListBox.SelectedItem as GameNoteLite;
            // The full GameNote is looked up from the list's lite entry; it goes to the loading
            // window and to the launch thread.
            GameNote gn = Config.GetGameNote(selectedGameNoteLite);

            // The UI is hidden before the play count is saved and the launch starts, so joystick
            // input is already off when the game comes up.
            HideUI(gn);

            // The play count is bumped and saved. Hot games are refreshed unless the selected
            // tab's ID is -1.
            selectedGameNoteLite.PlayTimes++;
            Config.SaveGameTimes(selectedGameNoteLite);
            if (myTab.GetSelectedItemID() != -1)
                cfg.RefreshHotGames();
            // ThreadLaunchGame runs on its own thread, so the UI thread stays free. It receives
            // the joystick, the game and the ResumeUI callback, which it calls back from that
            // thread.
            ThreadInfoPack pack = new ThreadInfoPack();
            pack.Joystick = myjoystick;            
            pack.gn = gn;
            pack.ResumeUI = new ThreadInfoPack.ResumeUIMethod(this.ResumeUI);
            Thread LaunchThread = new Thread(new ParameterizedThreadStart(Config.ThreadLaunchGame));
            LaunchThread.Start(pack);
        }

        /// <summary>
        /// Called from the launch thread, so it marshals to the UI thread with Invoke, which also
        /// makes the caller wait until the UI is restored. It undoes HideUI with the same full
        /// screen and isShowForeground test.
        /// </summary>
        private void ResumeUI(string strReturnInfo)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {

                // The launch result replaces any earlier debug text, including video errors, so
                // F11 then shows only this result.
                lock (ConsoleInfoLock)
                {
                    ConsoleInfo = strReturnInfo;
                }

                if (Config.WindowState == 2 && Config.isShowForeground)
                {
                    this.IsEnabled = true;
                }
                else
                {
                    this.Show();
                }

                this.Activate();
                if (MEPlayer.Visibility == System.Windows.Visibility.Visible)
                    MEPlayer.Play();
                GameListBox.Focus();
                board.Resume();
                myjoystick.IsSendKeys(true);
            }));
        }

        /// <summary>
        /// Joystick keys are turned off first so controller input does not move the list while the
        /// game runs. Video and slideshow stop, and the cursor moves to the screen's right edge.
        /// </summary>
        private void HideUI(GameNote gn)
        {
            myjoystick.IsSendKeys(false);
            if (MEPlayer.Visibility == System.Windows.Visibility.Visible)
                MEPlayer.Stop();
            board.Pause();
            Config.SetMousePos(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight / 2);
            // In full screen mode with isShowForeground, a LoadingWindow for the game is shown and
            // this window stays visible but disabled. Otherwise this window is hidden. ResumeUI
            // picks the matching branch to restore it.
            if (Config.WindowState == 2 & Config.isShowForeground)
            {
                LoadingWindow lw = new LoadingWindow(gn);
                lw.Show();
                this.IsEnabled = false;
            }
            else
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Dims the main grid to 0.2 over 0.5 s, pauses the slideshow and sends joystick output to
        /// the exit dialog while it is shown modally.
        /// </summary>
        private void ChooseExit()
        {
            DoubleAnimation animation = new DoubleAnimation(1.0, 0.2, new Duration(TimeSpan.FromSeconds(0.5)));
            animation.FillBehavior = FillBehavior.HoldEnd;
            maingrid.BeginAnimation(UIElement.OpacityProperty, animation);

            board.Pause();
            ExitWindow exitwindow = new ExitWindow();
            exitwindow.Owner = this;
            myjoystick.SetOutputWindow(exitwindow);
            exitwindow.ShowDialog();
            // Index 0 cancels: the grid fades back to full opacity, the slideshow resumes and
            // joystick output returns to this window. Index 1 closes the front end.
            if (exitwindow.SelectIndex == 0)
            {
                DoubleAnimation animation1 = new DoubleAnimation(0.2, 1.0, new Duration(TimeSpan.FromSeconds(0.5)));
                animation.FillBehavior = FillBehavior.HoldEnd;
                maingrid.BeginAnimation(UIElement.OpacityProperty, animation1);
                board.Resume();
                myjoystick.SetOutputWindow(this);
                return;
            }
            else if (exitwindow.SelectIndex == 1)
            {
                MyClose();
                return;
            }

            // The remaining choices run the Windows shutdown command with no window: index 2
            // passes -r -t 0 (restart at once), index 3 passes -s -t 0 (power off at once). The
            // front end then closes.
            Process process = new Process();

            process.StartInfo.FileName = "shutdown";

            process.StartInfo.UseShellExecute = false;

            process.StartInfo.CreateNoWindow = true;

            process.StartInfo.RedirectStandardOutput = true;
            if (exitwindow.SelectIndex == 2)
                process.StartInfo.Arguments = "-r -t 0";
            if (exitwindow.SelectIndex == 3)
                process.StartInfo.Arguments = "-s -t 0";
            process.Start();
            MyClose();
        }

        private void MyClose()
        {
            // Close raises Window_Closing, which does all the cleanup.
            Close();
        }

        /// <summary>
        /// Stops video, disposes the joystick server, restores the mouse and aborts the loader
        /// thread, which would otherwise wait on its event forever.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MEPlayer.Visibility == System.Windows.Visibility.Visible)
                MEPlayer.Stop();
            myjoystick.Dispose();
            Config.RestoreMouse();
            ThreadIO.Abort();
        }

        private void ShowAbout()
        {
            AboutWindow aw = new AboutWindow();
            aw.Owner = this;
            aw.ShowDialog();
        }

        /// <summary>
        /// Mouse path to the about dialog: the mouse is restored and joystick keys are off while
        /// the modal dialog is open, then both are reapplied.
        /// </summary>
        private void ShowAbout_MouseDown(object sender, MouseButtonEventArgs e)
        {
            myjoystick.IsSendKeys(false);
            Config.RestoreMouse();
            ShowAbout();
            Config.SetMouse();
            myjoystick.IsSendKeys(true);
        }

        /// <summary>
        /// An empty selection, such as an empty tab, is handled directly on the UI thread: the
        /// slideshow pauses, video stops and hides, and every image is cleared.
        /// </summary>
        private void GameListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (GameListBox.SelectedItem == null)
            {
                board.Pause();
                if (MEPlayer.Visibility == System.Windows.Visibility.Visible)
                    MEPlayer.Stop();
                MEPlayer.Visibility = System.Windows.Visibility.Collapsed;
                GameImage1.Source = null;
                GameImage2.Source = null;
                RomImage.Source = null;
                return;
            }

            // Otherwise the game is pushed under the same lock the loader uses, then the loader is
            // signalled to wake.
            lock (ThreadSharedStack)
            {
                ThreadSharedStack.Push((GameNoteLite)GameListBox.SelectedItem);
            }
            ThreadAutoEvent.Set();
        }

        /// <summary>
        /// Loads the fallback default.jpg once, then loops forever on the event, loading art for
        /// the newest selection only. Each file is read fully into bytes and decoded from a
        /// MemoryStream, so the file handle is closed before decoding. FileShare.ReadWrite lets the
        /// file stay open elsewhere. Freeze lets bitmaps created on this thread be used on the UI
        /// thread.
        /// </summary>
        private void ThreadLoadImage()
        {
            GameNoteLite gn = null;


            BinaryReader fstrRead;
            FileInfo fi;
            byte[] bt;


            BitmapImage DefaultImage = null;
            try
            {
                fstrRead = new BinaryReader(File.Open(Config.GetMameForegroundDirectory() + "Resources\\default.jpg", FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                fi = new FileInfo(Config.GetMameForegroundDirectory() + "Resources\\default.jpg");
                bt = fstrRead.ReadBytes((int)fi.Length);

                fstrRead.Close();
                DefaultImage = new BitmapImage();
                DefaultImage.BeginInit();
                DefaultImage.StreamSource = new System.IO.MemoryStream(bt);
                DefaultImage.EndInit();
                DefaultImage.Freeze();
            }
            catch
            {
                // A missing or bad default image leaves it null, and games with no art then show
                // nothing.
                DefaultImage = null;
            }

            while (true)
            {
                // If the stack is empty, continue leaves the lock and goes straight back to
                // waiting.
                ThreadAutoEvent.WaitOne();
                lock (ThreadSharedStack)
                {
                    if (ThreadSharedStack.Count == 0)
                        continue;
                    // Takes the newest game and drops the older ones, since their art would be
                    // replaced at once anyway.
                    gn = ThreadSharedStack.Pop();
                    ThreadSharedStack.Clear();
                }

                #region load image
                // These are declared inside the loop, so each queued UI action keeps its own
                // bitmaps even after the loop moves on to the next game.
                BitmapImage SnapBitmap = null;
                BitmapImage TitleBitmap = null;
                BitmapImage IconBitmap = null;
                try
                {
                    // Any read or decode failure leaves the icon null, which clears RomImage.
                    fstrRead = new BinaryReader(File.Open(gn.IconFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    fi = new FileInfo(gn.IconFile);
                    bt = fstrRead.ReadBytes((int)fi.Length);

                    fstrRead.Close();
                    IconBitmap = new BitmapImage();
                    IconBitmap.BeginInit();
                    IconBitmap.StreamSource = new System.IO.MemoryStream(bt);
                    IconBitmap.EndInit();
                    IconBitmap.Freeze();
                }
                catch
                {
                    IconBitmap = null;
                }
                #endregion

                // The icon is posted before the video and snapshots are loaded, so it shows
                // without waiting for them.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    RomImage.Source = IconBitmap;
                }));

                // When video is on and GetVideoFileFullPath returns a path, the video plays and
                // both slideshow images are cleared. The continue then skips snapshot and title
                // loading for this game.
                if (Config.VideoPlay)
                {
                    string VideoFile = "";
                    try
                    {
                        VideoFile = Config.GetVideoFileFullPath(gn);
                        if (VideoFile.Length > 0)
                        {
                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                MEPlayer.BeginInit();
                                MEPlayer.Source = new Uri(VideoFile, UriKind.Absolute);
                                MEPlayer.Play();
                                MEPlayer.Visibility = System.Windows.Visibility.Visible;
                                MEPlayer.EndInit();

                                board.Pause();
                                GameImage1.Source = null;
                                GameImage2.Source = null;
                            }));
                            continue;
                        }
                        else
                        {
                            // An empty path hides and stops the player, and loading falls through
                            // to the still images.
                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                MEPlayer.Visibility = System.Windows.Visibility.Collapsed;
                                MEPlayer.Stop();
                            }));
                        }
                    }
                    catch (Exception excp)
                    {
                        // F11 reads the text that builds up here.
                        lock (ConsoleInfoLock)
                        {
                            // The video file name and exception message are appended for F11, and
                            // the player is hidden; still images are loaded next.
                            ConsoleInfo += "播放视频文件发生错误!\r\n\r\n错误信息：\r\n视频文件名：" + VideoFile + "\r\n" + excp.Message + "\r\n\r\n";
                        }
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            MEPlayer.Visibility = System.Windows.Visibility.Collapsed;
                        }));
                    }
                }

                #region load image
                // Snapshot and title each fall back to null on any error; the UI step below then
                // decides what to show.
                try
                {
                    fstrRead = new BinaryReader(File.Open(gn.SnapFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    fi = new FileInfo(gn.SnapFile);
                    bt = fstrRead.ReadBytes((int)fi.Length);

                    fstrRead.Close();
                    SnapBitmap = new BitmapImage();
                    SnapBitmap.BeginInit();
                    SnapBitmap.StreamSource = new System.IO.MemoryStream(bt);
                    SnapBitmap.EndInit();

                    SnapBitmap.Freeze();
                }
                catch
                {
                    SnapBitmap = null;
                }

                try
                {
                    fstrRead = new BinaryReader(File.Open(gn.TitleFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    fi = new FileInfo(gn.TitleFile);
                    bt = fstrRead.ReadBytes((int)fi.Length);

                    fstrRead.Close();
                    TitleBitmap = new BitmapImage();
                    TitleBitmap.BeginInit();
                    TitleBitmap.StreamSource = new System.IO.MemoryStream(bt);
                    TitleBitmap.EndInit();

                    TitleBitmap.Freeze();
                }
                catch
                {
                    TitleBitmap = null;
                }
                #endregion

                // The slideshow is paused first. If neither image loaded, the default image is
                // shown. If both loaded, the snapshot goes to GameImage1, the title to GameImage2,
                // and the slideshow resumes so they alternate. If only one loaded, it is shown on
                // GameImage1 and the slideshow stays paused.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    board.Pause();
                    if (SnapBitmap == null && TitleBitmap == null)
                    {
                        GameImage1.Source = DefaultImage;
                        GameImage2.Source = null;
                    }
                    else if (SnapBitmap != null && TitleBitmap != null)
                    {
                        GameImage1.Source = SnapBitmap;
                        GameImage2.Source = TitleBitmap;
                        board.Resume();
                    }
                    else
                    {
                        GameImage1.Source = SnapBitmap == null ? TitleBitmap : SnapBitmap;
                        GameImage2.Source = null;
                    }
                }));
            }
        }

        /// <summary>
        /// Loops the video: when it ends, it is rewound to zero and played again.
        /// </summary>
        private void MEPlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            MediaElement me = (MediaElement)sender;
            me.Position = new System.TimeSpan(0L);
            me.Play();
        }
    }
}

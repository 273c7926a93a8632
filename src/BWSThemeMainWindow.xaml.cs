/*
 * Runs a WPF front-end window that sets its layout and styles from theme settings, lists games by
 * category tab, shows artwork or a video for the selected game, and launches games while hiding
 * itself. Selection changes push the chosen game onto a locked stack and signal a worker thread,
 * which loads the icon, snapshot and title images off the UI thread and posts the results back
 * through the Dispatcher. The slide storyboard in board is shared by that thread, the launch code
 * and the exit dialog, which pause and resume it. Launching runs on a separate thread that
 * receives ResumeUI as a callback, which marshals back to restore the window. Both cfg and
 * iniWindow are read in Window_Loaded, so they have to be assigned before the window loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Diagnostics;
using System.Threading;



namespace EmulatorFrontend
{
    /// <summary>
    /// BWSThemeMainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BWSThemeMainWindow : Window
    {
        /// <summary>
        /// Created in the constructor from Config.JoystickInfo. Its key sending is switched off
        /// around every modal dialog and while a game runs, then switched back on.
        /// </summary>
        public JoyServer myjoystick;
        /// <summary>
        /// Not assigned in this class; Window_Loaded reads ListboxItemsArr from it and LaunchGame
        /// calls RefreshHotGames on it.
        /// </summary>
        public Config cfg;
        /// <summary>
        /// Closed at the end of Window_Loaded, so it must be set before the window loads.
        /// </summary>
        public IniWindow iniWindow;
        /// <summary>
        /// Slide cross-fade created by StartPictureAnimation. The loader thread, HideUI, ResumeUI,
        /// ChooseExit and the empty-selection path all pause or resume it.
        /// </summary>
        private Storyboard board;

        

        #region 读取游戏图像
        /// <summary>
        /// Created and started in Window_Loaded and aborted in Window_Closing. It is a foreground
        /// thread, so without the abort it would keep the process alive after the window closes.
        /// </summary>
        Thread ThreadIO;
        /// <summary>
        /// Error text from the loader thread, shown by F11. Every read and write takes
        /// ConsoleInfoLock, as the loader appends while ResumeUI overwrites on the UI thread.
        /// </summary>
        String ConsoleInfo = "";
        readonly Object ConsoleInfoLock = new Object();
        /// <summary>
        /// Set by GameListBox_SelectionChanged. Because it auto-resets, several Set calls before
        /// the worker waits collapse into one wake-up, which is enough because the stack keeps the
        /// newest selection on top.
        /// </summary>
        AutoResetEvent ThreadAutoEvent = new AutoResetEvent(false);
        /// <summary>
        /// Shared with the UI thread under lock on the stack itself. If A, B and C are selected
        /// quickly, all three are pushed; the worker pops C and clears A and B, so only the last
        /// selection is loaded.
        /// </summary>
        Stack<GameNoteLite> ThreadSharedStack = new Stack<GameNoteLite>();


        //在此线程中读取游戏图像
        void ThreadLoadImage()
        {
            
            // Reused across loop passes; each pass overwrites it with the game popped from the
            // stack.
            GameNoteLite mynote = null;
            
            // Loaded once before the loop and shown when neither a snapshot nor a title image
            // loads. It stays null if the file cannot be read, which leaves GameImage1 empty in
            // that case.
            BitmapImage DefaultImage = null;
            try
            {
                // The whole file is read into memory and the reader closed before decoding, so the
                // bitmap never holds the file open. FileShare.ReadWrite lets the read succeed
                // while another process has the file open for writing.
                BinaryReader bfrdr1 = new BinaryReader(File.Open(Config.GetMameForegroundDirectory()+@"Resources\default.jpg", FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                FileInfo fi1 = new FileInfo(Config.GetMameForegroundDirectory()+@"Resources\default.jpg");
                byte[] byteData1 = bfrdr1.ReadBytes((int)fi1.Length);
                bfrdr1.Close();
                DefaultImage = new BitmapImage();
                DefaultImage.BeginInit();
                DefaultImage.StreamSource = new System.IO.MemoryStream(byteData1);
                DefaultImage.EndInit();
                // Freezing is what lets a bitmap created on this worker thread be assigned to an
                // Image on the UI thread.
                DefaultImage.Freeze();
            }
            catch
            { DefaultImage = null; }




            // The loop has no exit; Window_Closing ends the thread by aborting it.
            while (true)
            {
                //线程挂起，直到事件出发
                ThreadAutoEvent.WaitOne();
                #region 从堆栈中获取数据
                // Same lock object that GameListBox_SelectionChanged takes while pushing.
                lock (ThreadSharedStack)
                {
                    // A wake-up with nothing to pop goes straight back to waiting; leaving through
                    // continue also releases the lock.
                    if (ThreadSharedStack.Count == 0) continue;
                    else
                    {
                        //如果堆栈中有对象，从堆栈中取出图像文件名信息
                        mynote=ThreadSharedStack.Pop();
                        // Discards older selections that were pushed while the previous game was
                        // still loading.
                        ThreadSharedStack.Clear();
                    }
                }
                #endregion

                // Declared fresh on each pass, so each delegate posted to the Dispatcher captures
                // this pass's bitmaps and not a later pass's.
                BitmapImage SnapBitmap = null;
                BitmapImage TitleBitmap = null;
                BitmapImage IconBitmap = null;
                try
                {
                    // The icon is loaded first and posted at once, so it appears even when a video
                    // takes over the artwork area. A read failure posts null, which clears the
                    // previous game's icon.
                    BinaryReader bfrdr2 = new BinaryReader(File.Open(mynote.IconFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    FileInfo fi2 = new FileInfo(mynote.IconFile);
                    byte[] byteData2 = bfrdr2.ReadBytes((int)fi2.Length);
                    bfrdr2.Close();
                    IconBitmap = new BitmapImage();
                    IconBitmap.BeginInit();
                    IconBitmap.StreamSource = new System.IO.MemoryStream(byteData2);
                    IconBitmap.EndInit();
                    IconBitmap.Freeze();
                }
                catch
                {
                    IconBitmap = null;
                }
                //显示角标
                this.Dispatcher.BeginInvoke(new Action(delegate
                {
                    RomImage.Source = IconBitmap;

                }));

                //如果视频文件能显示并且存在就显示视频
                if (Config.VideoPlay)
                {
                    // Declared inside the loop so the delegate that plays the video captures this
                    // pass's path.
                    string VideoFile="";
                    try
                    {
                        // An empty result means there is no video, and the else branch hides and
                        // stops the player left over from the previous game.
                        VideoFile = Config.GetVideoFileFullPath(mynote);
                        if (VideoFile.Length > 0)
                        {

                            //播放视频
                            this.Dispatcher.BeginInvoke(new Action(delegate
                            {
                                // The player is shown and started on the UI thread, because
                                // MediaElement belongs to that thread.
                                MEPlayer.BeginInit();
                                MEPlayer.Source = new Uri(VideoFile, UriKind.Absolute);

                                MEPlayer.Play();
                                MEPlayer.Visibility = Visibility.Visible;
                                MEPlayer.EndInit();

                                // The slides are paused and both images cleared, so only the video
                                // is visible.
                                board.Pause();
                                GameImage1.Source = null;
                                GameImage2.Source = null;
                            }));

                            // Skips snapshot and title loading entirely; a game with a video never
                            // shows those images.
                            continue;
                        }
                        else
                        {
                            // Without this, the previous game's video would keep playing over the
                            // new artwork.
                            this.Dispatcher.BeginInvoke(new Action(delegate
                            {
                                MEPlayer.Visibility = Visibility.Hidden;
                                MEPlayer.Stop();
                            }));
                        }
                    }
                    catch (Exception ee)
                    {
                        // The F11 handler reads this text on the UI thread, hence the lock.
                        lock (ConsoleInfoLock)
                        {
                            // Each error adds the video path and the exception message, separated
                            // by blank lines. The text keeps growing until ResumeUI replaces it
                            // with a launch result.
                            ConsoleInfo = ConsoleInfo + "播放视频文件发生错误!\r\n\r\n错误信息：\r\n视频文件名：" + VideoFile + "\r\n" + ee.Message + "\r\n\r\n";
                        }
                        this.Dispatcher.BeginInvoke(new Action(delegate
                        {
                            // On failure the player is only hidden, and loading falls through to
                            // the snapshot and title images below.
                            MEPlayer.Visibility = Visibility.Hidden;
                        }));
                    }
                }
                //显示图片
                try
                {
                    // Same full-read-then-decode pattern as the icon; any failure leaves
                    // SnapBitmap null.
                    BinaryReader bfrdr1 = new BinaryReader(File.Open(mynote.SnapFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    FileInfo fi1 = new FileInfo(mynote.SnapFile);
                    byte[] byteData1 = bfrdr1.ReadBytes((int)fi1.Length);
                    bfrdr1.Close();
                    SnapBitmap = new BitmapImage();
                    SnapBitmap.BeginInit();
                    SnapBitmap.StreamSource = new System.IO.MemoryStream(byteData1);
                    SnapBitmap.EndInit();
                    SnapBitmap.Freeze();
                }
                catch { SnapBitmap = null; }

                // Title image, loaded the same way; failure leaves TitleBitmap null.
                try
                {
                    //显示图片2
                    BinaryReader bfrdr2 = new BinaryReader(File.Open(mynote.TitleFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    FileInfo fi2 = new FileInfo(mynote.TitleFile);
                    byte[] byteData2 = bfrdr2.ReadBytes((int)fi2.Length);
                    bfrdr2.Close();
                    TitleBitmap = new BitmapImage();
                    TitleBitmap.BeginInit();
                    TitleBitmap.StreamSource = new System.IO.MemoryStream(byteData2);
                    TitleBitmap.EndInit();
                    TitleBitmap.Freeze();

                }
                catch { TitleBitmap = null; }

                // Picks what to show from which of the two images loaded, all in one delegate on
                // the UI thread.
                this.Dispatcher.BeginInvoke(new Action(delegate
                {
                    // Paused first and resumed only in the both-images case, because the
                    // storyboard fades GameImage2 in and out over GameImage1 and is only useful
                    // when both hold a picture.
                    board.Pause();
                    if (SnapBitmap == null && TitleBitmap == null)
                    {
                        // Neither image loaded: the default image, possibly null, is shown alone.
                        GameImage1.Source = DefaultImage;
                        GameImage2.Source = null;
                        return;
                    }
                    if (SnapBitmap != null && TitleBitmap != null)
                    {
                        GameImage1.Source = SnapBitmap;
                        // Both loaded: the title sits in GameImage2 and cross-fades to reveal the
                        // snapshot in GameImage1.
                        GameImage2.Source = TitleBitmap; board.Resume();
                        return;
                    }
                    // Exactly one loaded: it goes into GameImage1, with the snapshot taking
                    // priority, and GameImage2 is cleared so no stale title fades over it.
                    GameImage1.Source = SnapBitmap == null ? TitleBitmap : SnapBitmap;
                    GameImage2.Source = null;
                }
                
                ));

            }//IO读取线程主循环
            

            
        }



        #endregion
        //视频播放完毕，循环
        private void MEPlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Rewinds to zero and plays again, so the preview video loops for as long as the game
            // stays selected.
            MediaElement me=(MediaElement)sender;
            me.Position = new TimeSpan(0);
            me.Play();
        }


        /// <summary>
        /// Chooses the joystick implementation from DriverType: 0 and 1 select the two DirectX
        /// classes and any other value selects JoyServerOther. It then applies scan lines, row
        /// sizes and window state. The window scan line takes precedence, and ImageScanLine applies
        /// only when it is off.
        /// </summary>
        public BWSThemeMainWindow()
        {
            // Must run first, because every named element used below (grids, list box, tab) is
            // created by it.
            InitializeComponent();

            //根据配置文件设置手柄对象
            if (Config.JoystickInfo.DriverType == 0)
                myjoystick = new JoyServerDirectX1(Config.JoystickInfo,this);
            else if (Config.JoystickInfo.DriverType == 1)
                myjoystick = new JoyServerDirectX2(Config.JoystickInfo,this);
            else
                myjoystick = new JoyServerOther(Config.JoystickInfo,this);
            


            //加载主窗口图标
            this.Icon = Config.LoadWindowIcon();
            //按基本主题配置参数进行配置

            //设置主窗口的扫描线
            if (Config.WindowScanLine) 
                this.OpacityMask = Config.GetScanLineBrush();
            else if (Config.ImageScanLine) 
                ImageGrid.OpacityMask = Config.GetScanLineBrush();

            
            // Fixed pixel heights for rows 0, 1, 3 and 4 come from the theme. Row 2 keeps whatever
            // height the XAML gives it.
            WindowMainGrid.RowDefinitions[0].Height = new GridLength(Config.ThemeBlackWhiteSlim.UpSpaceHeight, GridUnitType.Pixel);
            WindowMainGrid.RowDefinitions[1].Height = new GridLength(Config.ThemeBlackWhiteSlim.TabHeight, GridUnitType.Pixel);
            WindowMainGrid.RowDefinitions[3].Height = new GridLength(Config.ThemeBlackWhiteSlim.RomInfoHeight, GridUnitType.Pixel);
            WindowMainGrid.RowDefinitions[4].Height = new GridLength(Config.ThemeBlackWhiteSlim.StatusBarHeight, GridUnitType.Pixel);
            GameListBox.Width = Config.ThemeBlackWhiteSlim.GameListWidth;
            
            // A value of 1 maximizes, 2 gives the borderless full-screen layout, and any other
            // value gives a normal window.
            if(Config.WindowState==1)
                this.WindowState = WindowState.Maximized;
            else if (Config.WindowState ==2)
                SetFullScreen();
            else
                this.WindowState = WindowState.Normal;

            //设置窗口的鼠标位置
            if (Config.WindowState != 0)
                Config.SetMousePos(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight / 2);
            //最后隐藏鼠标
            Config.SetMouse();

            
        }//构造函数结束

        /// <summary>
        /// Full screen is made by covering the primary screen with a borderless, fixed-size window
        /// instead of maximizing. The state is reset to Normal first so that Width, Height, Left
        /// and Top take effect.
        /// </summary>
        void SetFullScreen()
        {
            this.WindowState = WindowState.Normal;
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;
            this.Width = SystemParameters.PrimaryScreenWidth;
            this.Height = SystemParameters.PrimaryScreenHeight;
            this.Left = 0;
            this.Top = 0;
        }



        //窗口加载
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
            //在Window的标题栏中显示版本信息
            if (!Config.GameListEnglish)
            {
                // The title language follows GameListEnglish, the same switch that later decides
                // whether Chinese names are shown.
                this.Title = Properties.Resources.AppChineseName + " " + Properties.Resources.VersionString;
            }
            else
            {
                this.Title = Properties.Resources.AppEnglishName + " " + Properties.Resources.VersionString;
            }
            
            //在控制信息文本框中显示信息
            ControlInfoTextBlk.Text = Config.ControlInfoText;

            //全屏时显示版本信息
            if (Config.WindowState == 2&&Config.FullscreenShowVersion)
                

            {
                // Version text in the lower-right corner, shown only in full-screen mode when
                // FullscreenShowVersion is on.
                if (!Config.GameListEnglish)
                {
                    this.downrightinfotxtblk.Text = Properties.Resources.AppChineseName + " " + Properties.Resources.VersionString;
                }
                else
                {
                    this.downrightinfotxtblk.Text = Properties.Resources.AppEnglishName + " " + Properties.Resources.VersionString;
                }
            }


            #region 根据外观配置设置整个窗口
            // Tab size, font and selected/unselected colours all come from the theme.
            myTab.ItemHeight = Config.ThemeBlackWhiteSlim.TabHeight;
            myTab.Height = Config.ThemeBlackWhiteSlim.TabHeight;
            myTab.FontName = Config.ThemeBlackWhiteSlim.TabFontName;
            myTab.TabFontSize = Config.ThemeBlackWhiteSlim.TabFontSize;
            myTab.selectedforegroundclr = Config.ThemeBlackWhiteSlim.TabFontSelectedColor;
            myTab.unselectedforegroundclr = Config.ThemeBlackWhiteSlim.TabFontUnselectedColor;


            GameListBox.Foreground = new SolidColorBrush(Config.ThemeBlackWhiteSlim.GameListFontUnselectedColor);
            GameListBox.FontSize = Config.ThemeBlackWhiteSlim.GameListFontSize;
            GameListBox.FontFamily = new FontFamily(Config.ThemeBlackWhiteSlim.GameListFontName);

            //GameListBox item template
            #region 加载列表模板

            //判断设置是可能和DataTrigger相关的属性
            string tmp;
            // The item template is built as a XAML string so that theme values can be written
            // directly into it: item height, selected colour and the text zoom. The Border's width
            // follows the list box's ActualWidth, so the selected-item image spans the whole row.
            // Color.ToString() gives the #AARRGGBB form that XAML accepts.
            tmp = @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                         xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""> 
                                    <Border x:Name=""Bd"" Background=""Transparent"" Padding=""5,2,5,2"" Height="""+Config.ThemeBlackWhiteSlim.GameListItemHeight.ToString()+@""" Width=""{Binding Path=ActualWidth, ElementName=GameListBox}"">
                                        <TextBlock x:Name=""txtblk"" Text=""{Binding}""  VerticalAlignment=""Center"" RenderTransformOrigin=""0,0.6"">
                                            <TextBlock.RenderTransform>
                                                <ScaleTransform x:Name=""txtScaleTransform"" />
                                            </TextBlock.RenderTransform>                                        
                                        </TextBlock>
                                    </Border>
                                    <DataTemplate.Triggers>
                                        <DataTrigger Binding=""{Binding IsSelected,RelativeSource={RelativeSource AncestorType={x:Type ListBoxItem}, Mode=FindAncestor}}""  Value=""True"" >
                                            <Setter TargetName=""txtblk"" Property=""Foreground"" Value="""+Config.ThemeBlackWhiteSlim.GameListFontSelectedColor.ToString() + @""" />
                                            <Setter Property=""Background"" TargetName=""Bd"">
                                                <Setter.Value>
                                                    <ImageBrush ImageSource=""Resources/Blackwhiteslim/selecteditem.png"" Viewport=""0,0,1,1"">
                                                    </ImageBrush>
                                                </Setter.Value>
                                            </Setter>";
            // Added only when the zoom factor is above 1: on selection the text scales from 1 to
            // the factor in 0.2 s. Invariant culture makes 1.2 come out as "1.2" rather than
            // "1,2", which XAML could not parse.
            if (Config.ThemeBlackWhiteSlim.ListTextAmplifier > 1)
            {
                tmp = tmp + @"<DataTrigger.EnterActions>
                                        <BeginStoryboard>
                                            <Storyboard>
                                                <DoubleAnimation Storyboard.TargetName=""txtScaleTransform"" Storyboard.TargetProperty=""ScaleX"" From=""1"" To="""+Config.ThemeBlackWhiteSlim.ListTextAmplifier.ToString(System.Globalization.CultureInfo.InvariantCulture)+@""" Duration=""0:0:0.2"" />
                                                <DoubleAnimation Storyboard.TargetName=""txtScaleTransform"" Storyboard.TargetProperty=""ScaleY"" From=""1"" To=""" + Config.ThemeBlackWhiteSlim.ListTextAmplifier.ToString(System.Globalization.CultureInfo.InvariantCulture) + @""" Duration=""0:0:0.2"" />
                                            </Storyboard>
                                        </BeginStoryboard> 
                               </DataTrigger.EnterActions>";
            }
            // Closes the selected-state DataTrigger that was opened in the first fragment, after
            // any optional enter actions.
            tmp = tmp + @"</DataTrigger>";
            if (Config.ThemeBlackWhiteSlim.ListTextAmplifier > 1)
            {
                // Because the enter storyboard holds its end value, deselected items would stay
                // enlarged. This trigger swaps in a fresh identity ScaleTransform, so with a
                // factor of 1.5 the text grows to 150% on selection and returns to 100% on
                // deselection.
                tmp = tmp + @"<DataTrigger Binding=""{Binding IsSelected,RelativeSource={RelativeSource AncestorType={x:Type ListBoxItem}, Mode=FindAncestor}}""  Value=""False"" >
                                    <Setter TargetName=""txtblk"" Property=""RenderTransform"">
                                        <Setter.Value>
                                            <ScaleTransform />
                                        </Setter.Value>
                                    </Setter>
                                </DataTrigger>";
            }
            tmp = tmp + @"</DataTemplate.Triggers>
                        </DataTemplate>";
            // XamlReader parses the UTF-8 bytes; a malformed string throws from here, and a root
            // that is not a DataTemplate leaves ItemTemplate null.
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(tmp));
            GameListBox.ItemTemplate = System.Windows.Markup.XamlReader.Load(ms) as DataTemplate;



            #endregion 加载列表模板
            txtblkChnName.FontFamily = new FontFamily(Config.ThemeBlackWhiteSlim.RomInfoFontName);
            txtblkChnName.FontSize = Config.ThemeBlackWhiteSlim.RomInfoFontSize;
            // A single brush is shared by the three game-name text blocks.
            SolidColorBrush romInfoBrush = new SolidColorBrush(); romInfoBrush.Color = Config.ThemeBlackWhiteSlim.RomInfoFontColor;
            txtblkChnName.Foreground = romInfoBrush;

            txtblkEngName.FontFamily = new FontFamily(Config.ThemeBlackWhiteSlim.RomInfoFontName);
            txtblkEngName.FontSize = Config.ThemeBlackWhiteSlim.RomInfoFontSize;
            txtblkEngName.Foreground = romInfoBrush;

            txtblkRomName.FontFamily = new FontFamily(Config.ThemeBlackWhiteSlim.RomInfoFontName);
            txtblkRomName.FontSize = Config.ThemeBlackWhiteSlim.RomInfoFontSize;
            txtblkRomName.Foreground = romInfoBrush;


            ControlInfoTextBlk.FontFamily = new FontFamily(Config.ThemeBlackWhiteSlim.StatusbarFontName);
            ControlInfoTextBlk.FontSize = Config.ThemeBlackWhiteSlim.StatusbarFontSize;
            // A single brush is shared by the control hint, index and count text blocks.
            SolidColorBrush statusbarBrush = new SolidColorBrush(); statusbarBrush.Color = Config.ThemeBlackWhiteSlim.StatusbarFontColor;
            ControlInfoTextBlk.Foreground = statusbarBrush;


            txtblkRomIndex.FontFamily = new FontFamily(Config.ThemeBlackWhiteSlim.StatusbarFontName);
            txtblkRomIndex.FontSize = Config.ThemeBlackWhiteSlim.StatusbarFontSize;
            txtblkRomIndex.Foreground = statusbarBrush; 
            
            txtblkRomCount.FontFamily = new FontFamily(Config.ThemeBlackWhiteSlim.StatusbarFontName);
            txtblkRomCount.FontSize = Config.ThemeBlackWhiteSlim.StatusbarFontSize;
            txtblkRomCount.Foreground = statusbarBrush; 
            
            downrightinfotxtblk.FontFamily = new FontFamily(Config.ThemeBlackWhiteSlim.StatusbarFontName);

            //设置背景颜色为透明度Rgb(0,0,0)

            SolidColorBrush backgroundBrush = new SolidColorBrush();
            // A black background whose alpha comes from the theme: 0 is fully transparent and 255
            // is solid black.
            backgroundBrush.Color = Color.FromArgb(Config.ThemeBlackWhiteSlim.ImageAlphaChannel,0,0,0);

            WindowMainGrid.Background = backgroundBrush;

            // The preview video is muted unless sound is enabled in the configuration.
            MEPlayer.IsMuted = !Config.VideoHasSound;
        #endregion 根据外观配置设置整个窗口

            //消除全屏时窗口垂直方向上的偏移
            if(this.Top != 0 && Config.WindowState == 2)
            {
                // Keeps the full-screen window flush with the top of the screen.
                this.Top = 0;
            }


            // Fills the category tabs from cfg, so cfg must already be assigned here.
            myTab.IniItems(cfg.ListboxItemsArr);

            //如果游戏列表是英文就不显示中文名
            if (Config.GameListEnglish) 
            {
                // Removing row 2 together with hiding the Chinese-name block collapses the space
                // it used in the info panel.
                GameInfoGrid.RowDefinitions.RemoveAt(2);
                txtblkChnName.Visibility = System.Windows.Visibility.Hidden;
            }
           
            //绑定这些文本框和图像框

            //绑定信息文本的RomName,ChineseName和EnglishName,备注信息不是Binding
            GameListBox.SetBinding(ListBox.ItemsSourceProperty, new Binding() { Source = myTab, Path = new PropertyPath("SelectedItem") });
            // Binding chain: the tab's selected item is the list's ItemsSource, and the list's
            // selected item is fed through converters to the name text blocks. Changing tabs
            // therefore updates the list, and the names follow.
            txtblkRomName.SetBinding(TextBlock.TextProperty, new Binding() { Source = GameListBox, Path = new PropertyPath("SelectedItem"), Converter = new GameNoteToRomNameConverter() });
            txtblkEngName.SetBinding(TextBlock.TextProperty, new Binding() { Source = GameListBox, Path = new PropertyPath("SelectedItem"), Converter = new GameNoteToEnglishNameConverter() });
            if (!Config.GameListEnglish)
                txtblkChnName.SetBinding(TextBlock.TextProperty, new Binding() { Source = GameListBox, Path = new PropertyPath("SelectedItem"), Converter = new GameNoteToChineseNameConverter() });
            
            //绑定信息文本框的Index和ItemCount
            txtblkRomIndex.SetBinding(TextBlock.TextProperty, new Binding() { Source = GameListBox, Path = new PropertyPath("SelectedIndex"), Converter = new SelectedIndexToRomIndexConverter() });
            // The count is bound to the tab's selected item rather than to the list, so it changes
            // with the category.
            txtblkRomCount.SetBinding(TextBlock.TextProperty, new Binding() { Source = myTab, Path = new PropertyPath("SelectedItem"), Converter = new RomListToRomCountConverter() });

            #region 绑定手柄状态图像
            // IsAsync keeps reading JoystickCount from blocking the UI thread; the converter turns
            // the count into a status image.
            imgJoystickStatus.SetBinding(Image.SourceProperty, new Binding() { Source = myjoystick, Path = new PropertyPath("JoystickCount"), IsAsync = true, Converter = new BWSThemeJoystickCountToJoystickImageSourceConverter() });
            #endregion
            // StartPictureAnimation must run before the loader thread starts, because that
            // thread's posted delegates call board.Pause and board.Resume.
            StartPictureAnimation();
            StartTextAnimation();

            #region 开始读取图像线程
            // The thread starts here, after the bindings exist, and waits until the first
            // selection signals it.
            ThreadIO = new System.Threading.Thread(ThreadLoadImage);
            ThreadIO.Start();
            #endregion

        #region 设置游戏列表的GameListBox双击发射游戏，以及列表不作为手柄按钮事件

            // Double-click launches the selected game, just as Enter does.
            GameListBox.MouseDoubleClick += new MouseButtonEventHandler(GameListBox_MouseDoubleClick);
            #endregion

            //开始发送手柄键值
            myjoystick.IsSendKeys(true);
            // The window is fully set up by now, so iniWindow can be closed.
            iniWindow.Close();

            // Focus is taken so the key handling below receives input immediately.
            this.Focus();//窗口获取焦点
            
        }
        //preview键盘响应
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Handled keys set e.Handled, so the list box and tab control do not also act on them.
            // Left and Right change tabs, Up and Down move one item, and Next and Prior are Page
            // Down and Page Up.
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Escape)
            {
                ChooseExit();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                myTab.SelectNext(true);
                Config.PlaySound(3,Config.isSound);
                e.Handled = true;

            }
            else if (e.Key == Key.Right)
            {
                myTab.SelectNext(false);
                Config.PlaySound(3, Config.isSound);
                e.Handled = true;

            }
            else if (e.Key == Key.Down)
            {
                GameListBox.SelectNext(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                GameListBox.SelectNext(false);
                e.Handled = true;
            }
            else if (e.Key == Key.Next)
            {
                GameListBox.SelectNextPage(true);
                Config.PlaySound(1,Config.isSound);
                e.Handled = true;
            }
            else if (e.Key == Key.Prior)
            {
                GameListBox.SelectNextPage(false);
                Config.PlaySound(1, Config.isSound);
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                LaunchGame();
                e.Handled = true;
            }
            else if (e.Key == Key.F12)
            {
                // Setup runs modally: the cursor is restored and joystick key sending stops before
                // ShowDialog, and both are reversed after it returns.
                Config.PlaySound(1, Config.isSound);
                //打开设置窗口前释放鼠标
                Config.RestoreMouse();
                Setup mysetup = new Setup();
                mysetup.Owner = this;
                mysetup.JoystickServer = myjoystick;

                //停止发送手柄键值
                myjoystick.IsSendKeys(false);

                mysetup.ShowDialog();
                myjoystick.IsSendKeys(true);

                //返回主窗口后重新隐藏鼠标
                Config.SetMouse();
                e.Handled = true;
            }
            else if (e.Key == Key.F11)
            {
                // The text is copied under the lock and shown after releasing it, so the loader
                // thread is never blocked by the open message box. Nothing is shown when the text
                // is empty.
                string consoleinfo;
                //为了线程同步的需要
                lock (ConsoleInfoLock)
                {
                    consoleinfo = ConsoleInfo;
                }
                if (consoleinfo.Length > 0)
                {
                    //暂停手柄信息
                    myjoystick.IsSendKeys(false);
                    Config.RestoreMouse();
                    MessageBox.Show(this, consoleinfo, "调试信息");
                    Config.SetMouse();
                    myjoystick.IsSendKeys(true);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.F1)
            {
                // Same pause-and-restore wrapping as the Setup dialog, around the About window.
                myjoystick.IsSendKeys(false);
                Config.RestoreMouse();
                this.ShowAbout();
                Config.SetMouse();
                myjoystick.IsSendKeys(true);
                e.Handled = true;
            }
        }

        #region 回滚效果切换图片
        /// <summary>
        /// da1 fades GameImage2 from 1 to 0 over 0.4 s after SlideFrequency seconds and holds it at
        /// 0. da2 fades it back in starting at 2*SlideFrequency + 0.4. With SlideFrequency 3: the
        /// title is visible from 0 to 3 s, fades out by 3.4, the snapshot shows until 6.4, the
        /// title is back by 6.8, and then the cycle repeats.
        /// </summary>
        private void StartPictureAnimation()
        {
            /////动画淡入淡出
           
           
            //淡出
            DoubleAnimation da1 = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(.4))) { BeginTime = TimeSpan.FromSeconds(Config.SlideFrequency), FillBehavior = FillBehavior.HoldEnd };
            //淡入
            DoubleAnimation da2 = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(.4))) { BeginTime = TimeSpan.FromSeconds(Config.SlideFrequency * 2 + .4) };
            
            //SetTarget和SetTargetProperty
            Storyboard.SetTarget(da1, GameImage2);
            Storyboard.SetTarget(da2, GameImage2);
            Storyboard.SetTargetProperty(da1, new PropertyPath("(UIElement.Opacity)"));
            Storyboard.SetTargetProperty(da2, new PropertyPath("(UIElement.Opacity)"));
            //添加到Board中统一管理
            board = new Storyboard();
            board.Children.Add(da1);
            board.Children.Add(da2);
            board.RepeatBehavior=RepeatBehavior.Forever;
            board.Begin();
        
        }
        /// <summary>
        /// Pulses the control hint text between 70% and full opacity; with AutoReverse each full
        /// cycle takes 1 s.
        /// </summary>
        private void StartTextAnimation()
        {
            DoubleAnimation da=new DoubleAnimation(0.7,1,new Duration(TimeSpan.FromSeconds(.5)));
            //设置目标
            Storyboard.SetTarget(da, ControlInfoTextBlk);
            Storyboard.SetTargetProperty(da, new PropertyPath("(UIElement.Opacity)"));
            //播放动画
            Storyboard board2 = new Storyboard();
            board2.Children.Add(da);
            board2.RepeatBehavior = RepeatBehavior.Forever;
            board2.AutoReverse = true;
            board2.Begin();
        }
        #endregion

        //双击列表就可以发射游戏
        #region 可以双击载入游戏
        private void GameListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            

            // LaunchGame checks again for an empty list or a missing selection and returns early
            // in either case.
            if (GameListBox.Items.Count > 0 | GameListBox.SelectedIndex > 0)
            {
                Config.PlaySound(2, Config.isSound);
                LaunchGame();
            }
        }
        #endregion


        #region 游戏发射相关，启动此窗口隐藏主窗口
        /// <summary>
        /// Hides the UI, counts and saves the play, refreshes hot games when the tab reports an ID
        /// other than -1, and hands the launch to a new thread. The ResumeUI method is passed to
        /// that thread as a callback.
        /// </summary>
        private void LaunchGame()
        {
            if (GameListBox.SelectedIndex < 0 || GameListBox.Items.Count==0)
            {
                return;
            }
            Config.PlaySound(2, Config.isSound);
            GameNoteLite curgamenotelite = GameListBox.SelectedItem as GameNoteLite;

            // HideUI runs before the launch thread starts, so joystick key sending is already off
            // when the game begins.
            GameNote gn = Config.GetGameNote(curgamenotelite);
            HideUI(gn);
            curgamenotelite.PlayTimes++;
            Config.SaveGameTimes(curgamenotelite);
            if (myTab.GetSelectedItemID() != -1)
            {
                cfg.RefreshHotGames();
            }



            ThreadInfoPack tip = new ThreadInfoPack()
            {
                Joystick = myjoystick,
                gn = gn,
                ResumeUI = new ThreadInfoPack.ResumeUIMethod(ResumeUI)
            };
            // Launching on its own thread keeps the UI thread free; ResumeUI marshals back through
            // the Dispatcher.
            Thread t = new Thread(Config.ThreadLaunchGame);
            t.Start(tip);
        }
        /// <summary>
        /// Called from a non-UI thread. Dispatcher.Invoke blocks the caller until the UI is
        /// restored. The launch result replaces ConsoleInfo instead of appending, so earlier video
        /// errors are dropped from the F11 text.
        /// </summary>
        void ResumeUI(string strReturnInfo)
        {
            this.Dispatcher.Invoke(new Action(
                delegate
                {
                    lock (ConsoleInfoLock)
                    {
                        ConsoleInfo = strReturnInfo;
                    }
                    
                    // Reverses HideUI: in full screen with the foreground option the window was
                    // only disabled, so it is re-enabled; otherwise it was hidden and is shown
                    // again.
                    if(Config.WindowState==2 && Config.isShowForeground)
                        IsEnabled = true;
                    else Show();
                    
                    Activate();
                    if (MEPlayer.Visibility == Visibility.Visible)
                        MEPlayer.Play();
                    GameListBox.Focus();
                    board.Resume();
                    myjoystick.IsSendKeys(true);
                }));
        }

        /// <summary>
        /// Stops joystick key sending first, then stops the video and slides and parks the cursor.
        /// In full screen with the foreground option, a LoadingWindow for the game is shown and
        /// this window is disabled; otherwise this window is hidden.
        /// </summary>
        private void HideUI(GameNote gn)
        {
            myjoystick.IsSendKeys(false);

            if (MEPlayer.Visibility == Visibility.Visible)
                MEPlayer.Stop();
            board.Pause();
            Config.SetMousePos(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight / 2);
            if (Config.WindowState == 2 & Config.isShowForeground)
            {
                LoadingWindow dlg = new LoadingWindow(gn);
                dlg.Show();
                IsEnabled = false;
            }
            else
                this.Hide();
        }

        #endregion
        
        #region 处理选择离开操作的方法
        /// <summary>
        /// Dims the main grid to 20% over 0.5 s and routes joystick output to the exit dialog.
        /// SelectIndex 0 restores the window, 1 closes it, and any other value runs shutdown before
        /// closing. Only the restore path sends joystick output back to this window.
        /// </summary>
        private void ChooseExit()
        {
            //渐进消失
            DoubleAnimation da=new DoubleAnimation(1,0.2,new Duration(TimeSpan.FromSeconds(.5)));
            da.FillBehavior = FillBehavior.HoldEnd;
            maingrid.BeginAnimation(Grid.OpacityProperty,da);

            //动画暂停
            board.Pause();
            ExitWindow exitdlg = new ExitWindow();
            exitdlg.Owner = this;
            //通知手柄发射器设置触发窗口为子窗口
            myjoystick.SetOutputWindow(exitdlg);
            exitdlg.ShowDialog();
            if (exitdlg.SelectIndex == 0)
            {
                //渐进显示
                DoubleAnimation da1 = new DoubleAnimation(0.2, 1, new Duration(TimeSpan.FromSeconds(.5)));
                da.FillBehavior = FillBehavior.HoldEnd;
                maingrid.BeginAnimation(Grid.OpacityProperty, da1);


                //动画继续
                board.Resume();
                myjoystick.SetOutputWindow(this);
                return;
            }

            if (exitdlg.SelectIndex == 1)
            {
                MyClose();
                return;
            }
            else
            {

                // Shell execute is turned off so output can be redirected, and no console window
                // appears. "-r -t 0" restarts and "-s -t 0" shuts down, both with no delay; any
                // index other than 2 or 3 leaves Arguments empty.
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = "shutdown";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                if (exitdlg.SelectIndex == 2)
                {
                    process.StartInfo.Arguments = "-r -t 0";
                }
                if (exitdlg.SelectIndex == 3)
                {
                    process.StartInfo.Arguments = "-s -t 0";
                }
                process.Start();
                MyClose();
            }
        }
        private void MyClose()
        {
            // Closing raises Window_Closing, which releases the joystick, cursor and loader
            // thread.
            this.Close();
        }
        #endregion

        //窗口关闭消息
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MEPlayer.Visibility == Visibility.Visible)
                MEPlayer.Stop();
            // The video is stopped, then the joystick is disposed and the cursor restored before
            // the loader thread is aborted.
            myjoystick.Dispose();
            Config.RestoreMouse();
            // The loader is a foreground thread blocked in WaitOne, so without the abort the
            // process would not exit after the window closes.
            ThreadIO.Abort();
            
        }


        //显示关于窗口
        #region 双击显示About窗口
        private void ShowAbout()
        {            
            // Owned by this window and shown modally; callers do the joystick and cursor handling
            // around it.
            AboutWindow adlg=new AboutWindow();
            adlg.Owner=this;
            adlg.ShowDialog();
        }
        private void ShowAbout_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same pause-and-restore wrapping as F1, for opening About with the mouse.
            myjoystick.IsSendKeys(false);
            Config.RestoreMouse();
            this.ShowAbout();
            Config.SetMouse();
            myjoystick.IsSendKeys(true);
        }
        #endregion
        //SelectionChanged的时候，加载图片和信息
        private void GameListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //把选中的游戏发送到IO线程
            if (GameListBox.SelectedItem == null)
            {
                // With nothing selected, all artwork, the icon and the video are cleared directly
                // on the UI thread without waking the loader.
                board.Pause();
                if (MEPlayer.Visibility == Visibility.Visible)
                    MEPlayer.Stop();
                MEPlayer.Visibility = Visibility.Hidden;
                GameImage1.Source = null;
                GameImage2.Source = null;
                RomImage.Source = null;
            }
            else
            {
                //在加载文件前，把文件名放入堆栈
                lock (ThreadSharedStack)
                {
                    // The newest selection goes on top of the stack; setting the event then wakes
                    // the loader, which pops it and discards anything older.
                    ThreadSharedStack.Push(GameListBox.SelectedItem as GameNoteLite);
                }
                //释放线程锁
                ThreadAutoEvent.Set();
            }

        }


    }//窗口类结束


}

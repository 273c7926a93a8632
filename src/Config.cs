using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Diagnostics;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Media;
using System.Windows.Input;
using System.Xml;
using System.Text;
using System.Threading;
using System.Windows.Resources;
using System.Linq;
using System.Runtime.CompilerServices;




namespace EmulatorFrontend
{
    /// <summary>
    /// Mixes process-wide static settings, which are loaded all at once the first time any static
    /// member is touched, with per-instance game list data. Any exception thrown in the static
    /// constructor surfaces as a TypeInitializationException on that first access and on every
    /// later one.
    /// </summary>
    public class Config
    {
        #region 参数配置 读

        /// <summary>
        /// 游戏截图目录
        /// </summary>
        public static String SnapFilesPathOri { get; private set; }
        /// <summary>
        /// 游戏title目录
        /// </summary>
        public static String TitleFilesPathOri { get; private set; }
        /// <summary>
        /// 游戏roms列表目录
        /// </summary>
        public static String RomsFilePathOri { get; private set; }
        /// <summary>
        /// 游戏图标目录
        /// </summary>
        public static String IconFilePathOri { get; private set; }
        /// <summary>
        /// mamep路径
        /// </summary>
        public static String MamepPathOri { get; private set; }
        /// <summary>
        /// 游戏视频目录
        /// </summary>
        public static String VideoFilePathOri { get; private set; }
        /// <summary>
        /// 游戏启动参数
        /// </summary>
        public static String LaunchArgs { get; set; }
        /// <summary>
        /// Demul程序路径
        /// </summary>
        public static String DemulPathOri{ get; set; }
        /// <summary>
        /// Demul的目录
        /// </summary>
        public static String DemulRomFilePathOri
        {
            // Recomputed on every read: demul.ini is read again through GetDemulRomsPath, so this
            // value follows later edits to that file and depends on DemulPathOri already being
            // set.
            get
            {
                String strStr = "";
                List<String> list = GetDemulRomsPath();
                for (int i = 0; i < list.Count; i++)
                {
                    strStr += list[i]+";";
                }
                // Removes the separator left after the last entry, so ["D:\roms", "E:\roms"] gives
                // "D:\roms;E:\roms". An empty list gives an empty string.
                if(strStr.EndsWith(";"))
                {
                    strStr = strStr.Substring(0, strStr.Length - 1);
                }
                return strStr;
            } 
        }
        /// <summary>
        /// 窗口状态
        /// </summary>
        public static int WindowState { get; private set; }
        /// <summary>
        /// 是否开启声音
        /// </summary>
        public static Boolean isSound { get; private set; }
        /// <summary>
        /// 是否返回后关闭
        /// </summary>
        public static Boolean isShowShutDown { get; private set; }
        /// <summary>
        /// 显示前台
        /// </summary>
        public static Boolean isShowForeground { get; private set; }
        /// <summary>
        /// 鼠标光标
        /// </summary>
        public static int MouseStatus { get; private set; }

        
        /// <summary>
        /// 游戏库列表
        /// </summary>
        public static List<String> GameListXmlFileList { get; private set; }
        /// <summary>
        /// 幻灯片时间
        /// </summary>
        public static double SlideFrequency { get; private set; }
        /// <summary>
        /// 视频播放
        /// </summary>
        public static Boolean VideoPlay { get; private set; }
        /// <summary>
        /// 视频声音
        /// </summary>
        public static Boolean VideoHasSound { get; private set; }
        /// <summary>
        /// 窗口显示扫描线
        /// </summary>
        public static Boolean WindowScanLine { get; private set; }
        /// <summary>
        /// 图像显示扫描线
        /// </summary>
        public static Boolean ImageScanLine { get; private set; }
        /// <summary>
        /// 游戏列表排序 0：英文名 1：中文索引
        /// </summary>
        public static int GameListSort { get; private set; }
        /// <summary>
        /// 游戏列表排序在用户选择游戏后是否被打乱 
        /// </summary>
        public static Boolean GameListSortDisorder { get; private set; }
        /// <summary>
        /// 游戏列表汉化或者英文
        /// </summary>
        public static Boolean GameListEnglish { get; private set; }
        /// <summary>
        /// 主题 0:默认   1：白黑
        /// </summary>
        public static int ThemeIndex { get; private set; }
        /// <summary>
        /// 顶部游戏筛选操作说明
        /// </summary>
        public static String ControlInfoText { get; private set; }
        /// <summary>
        /// 接口配置信息
        /// </summary>
        public static JoystickInfodef JoystickInfo { get; private set; }

        #endregion

        #region UI配置


        public static String TabFontName { get; private set; }
        public static int TabFontSize { get; private set; }
        public static Color TabFontUnselectedColor { get; private set; }
        public static Color TabFontSelectedColor { get; private set; }


        public static String GameListFontName { get; private set; }
        public static int GameListFontSize { get; private set; }
        public static Color GameListFontUnselectedColor { get; private set; }
        public static Color GameListFontSelectedColor { get; private set; }
        public static int GameListItemHeight { get; private set; }

        public static String RomInfoFontName { get; private set; }
        public static int RomInfoFontSize { get; private set; }
        public static Color RomInfoFontColor { get; private set; }

        public static String StatusbarFontName { get; private set; }
        public static int StatusbarFontSize { get; private set; }
        public static Color StatusbarFontColor { get; private set; }

        /// <summary>
        /// The line colours are children 16 and 17 of ui.xml and the sizes are children 18–22. All
        /// are parsed with int.Parse, which throws on empty or non-numeric text.
        /// </summary>
        public static Color Line1Color { get; private set; }
        public static Color Line2Color { get; private set; }
        public static int LogoHeight { get; private set; }

        public static int TabHeight { get; private set; }
        public static int LeftWindowWidth { get; private set; }
        public static int RightWindowWidth { get; private set; }
        public static int StatusBarHeight { get; private set; }

        /// <summary>
        /// 透明度
        /// </summary>
        public static Byte WindowAlphaChannel { get; private set; }

        /// <summary>
        /// 加载提示窗口字体名
        /// </summary>
        public static String LoadingWindowFontName { get; private set; }
        /// <summary>
        /// 加载提示窗口字体大小
        /// </summary>
        public static int LoadingWindowFontSize { get; private set; }
        /// <summary>
        /// 加载提示窗口字体颜色
        /// </summary>
        public static Color LoadingWindowFontColor { get; private set; }

        /// <summary>
        /// 上方文本放大系数
        /// </summary>
        public static double TabTextAmplifier { get; private set; }

        /// <summary>
        /// 列表文本放大系数
        /// </summary>
        public static double ListTextAmplifier { get; private set; }

        /// <summary>
        /// 退出游戏后是否显示版本
        /// </summary>
        public static Boolean FullscreenShowVersion { get; private set; }


        /// <summary>
        /// System cursor ids that SetMouse passes to SetSystemCursor to choose which cursor to
        /// replace. RestoreMouse puts all of them back at once.
        /// </summary>
        public const uint OCR_NORMAL = 32512;
        public const uint OCR_WAIT = 32514; // "busy", // 2
        public const uint OCR_IBEAM = 32513; // "text", // 3
        public const uint OCR_CROSS = 32515; // "crosshair", // 4
        public const uint OCR_UP = 32516; // "alternate-select", // 5
        public const uint OCR_SIZE = 32640; // "move", // 7
        public const uint OCR_ICON = 32641;
        public const uint OCR_SIZENWSE = 32642; // "corner-topleft-bottomright", // 8
        public const uint OCR_SIZENESW = 32643; // "corner-topright-bottomleft", // 9
        public const uint OCR_SIZEWE = 32644; // "resize-x", // 10
        public const uint OCR_SIZENS = 32645; // "resize-y", // 11
        public const uint OCR_SIZEALL = 32646; // "move", // 12
        public const uint OCR_ICOCUR = 32647;
        public const uint OCR_NO = 32648; // https://msdn.microsoft.com/en-us/library/windows/desktop/ms648391(v=vs.85).aspx

        /// <summary>
        /// Private, so it can only be reached through SetMousePos, which handles the conversion
        /// from double.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SetCursorPos")]
        private static extern bool SetCursorPos(int x, int y);

        /// <summary>
        /// Windows keeps a display counter for the cursor, so each ShowCursor(false) in SetMouse is
        /// paired with a ShowCursor(true) in RestoreMouse to return the count to where it was.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ShowCursor", CharSet = CharSet.Auto)]
        public static extern int ShowCursor(bool bShow);

        [DllImport("User32.DLL", EntryPoint = "SetSystemCursor")]
        public static extern bool SetSystemCursor(IntPtr hcur, uint id);

        /// <summary>
        /// Used by RestoreMouse to reload the system cursor set, which undoes every SetSystemCursor
        /// replacement made by SetMouse.
        /// </summary>
        public const uint SPI_SETCURSORS = 0x0057; // https://msdn.microsoft.com/en-gb/library/windows/desktop/ms724947(v=vs.85).aspx
        public const uint SPIF_SENDWININICHANGE = 0x0002;

        [DllImport("User32.DLL", EntryPoint = "SystemParametersInfo")]
        public static extern bool SystemParametersInfo(uint uiAction,
                               uint uiParam, IntPtr pvParam, uint fWinIni);

        #endregion

        /// <summary>
        /// Filled only when ThemeIndex is 1. For any other theme it keeps the struct's default
        /// value, with null font names and zero sizes and colours.
        /// </summary>
        public static Config.ThemeBlackWhiteSlimDef ThemeBlackWhiteSlim;
        /// <summary>
        /// Layout for the slim theme. Its first fifteen members mirror the main UI settings, while
        /// the sizes, gap, alpha and amplifiers after them follow that theme's own ui.xml order.
        /// </summary>
        public struct ThemeBlackWhiteSlimDef
        {
            public String TabFontName { get; set; }
            public int TabFontSize { get; set; }
            public Color TabFontUnselectedColor { get; set; }
            public Color TabFontSelectedColor { get; set; }

            public String GameListFontName { get; set; }
            public int GameListFontSize { get; set; }
            public Color GameListFontUnselectedColor { get; set; }
            public Color GameListFontSelectedColor { get; set; }
            public int GameListItemHeight { get; set; }

            public String RomInfoFontName { get; set; }
            public int RomInfoFontSize { get; set; }
            public Color RomInfoFontColor { get; set; }

            public String StatusbarFontName { get; set; }
            public int StatusbarFontSize { get; set; }
            public Color StatusbarFontColor { get; set; }

            public int UpSpaceHeight { get; set; }
            public int TabHeight { get; set; }
            public double TabGap { get; set; }
            public int GameListWidth { get; set; }
            public int RomInfoHeight { get; set; }
            public int StatusBarHeight { get; set; }
            public Byte ImageAlphaChannel { get; set; }
            public double TabTextAmplifier { get; set; }
            public double ListTextAmplifier { get; set; }

        }

        /// <summary>
        /// Holds three players, created by IniSoundFile, for choose.wav, enter.wav and type.wav.
        /// PlaySound addresses them with indexes 1 to 3.
        /// </summary>
        private static SoundPlayer[] SoundPlayerArr;

        /// <summary>
        /// 构造函数
        /// 初始化所有配置
        /// </summary>
        static Config()
        {
            #region Config.xml
            // config.xml must sit in the base directory and have a "configs" root. Its children 0
            // to 5 are general settings, game classes, game list files, control text, joystick,
            // and program paths, and they are read by position.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(Config.GetMameForegroundDirectory() + "config.xml");
            // SelectSingleNode returns null when there is no "configs" root, and the ChildNodes
            // access then throws. That makes the whole type unusable.
            XmlNodeList nodeList = xmlDoc.SelectSingleNode("configs").ChildNodes;
            XmlNode xn = nodeList.Item(0);
            XmlElement xe = (XmlElement)xn;
            XmlNodeList nl = xe.ChildNodes;

            /////////
            SnapFilesPathOri = RomFileOperation.EndAddSlash(nl[0].InnerText);
            TitleFilesPathOri = RomFileOperation.EndAddSlash(nl[1].InnerText);
            IconFilePathOri = RomFileOperation.EndAddSlash(nl[2].InnerText);
            VideoFilePathOri = RomFileOperation.EndAddSlash(nl[3].InnerText);
            // Settings 4–17 are parsed by position. int and double parsing follows the current
            // culture. bool.Parse accepts only "true" or "false", in any case, and throws on
            // anything else.
            WindowState = int.Parse(nl[4].InnerText);
            isSound = bool.Parse(nl[5].InnerText);
            isShowShutDown = bool.Parse(nl[6].InnerText);
            isShowForeground = bool.Parse(nl[7].InnerText);
            MouseStatus = int.Parse(nl[8].InnerText);
            SlideFrequency = double.Parse(nl[9].InnerText);
            VideoPlay = bool.Parse(nl[10].InnerText);
            VideoHasSound = bool.Parse(nl[11].InnerText);
            WindowScanLine = bool.Parse(nl[12].InnerText);
            ImageScanLine = bool.Parse(nl[13].InnerText);
            GameListSort = int.Parse(nl[14].InnerText);
            GameListSortDisorder = bool.Parse(nl[15].InnerText);
            GameListEnglish = bool.Parse(nl[16].InnerText);
            ThemeIndex = int.Parse(nl[17].InnerText);
            
            // The theme must be known here, before IniSoundFile runs at the end, because both the
            // extra UI file and the sound folder depend on it.
            if(ThemeIndex == 1)
            {
                ThemeBlackWhiteSlim = GetThemeBlackWhiteSlimUIArgs();
            }

            /////////

            GameClass = new GameClassDef();
            // Each child of element 1 must be an element carrying an integer "id" and a "name". A
            // non-integer id throws from int.Parse.
            xn = nodeList.Item(1);
            xe = (XmlElement)xn;
            nl = xe.ChildNodes;
            for (int i = 0; (i < nl.Count); i++)
            {
                XmlElement xeChild = (XmlElement)(nl[i]);
                int nId = int.Parse(xeChild.GetAttribute("id"));
                GameClass.Add(nId, xeChild.GetAttribute("name"));
            }

            /////////
            GameListXmlFileList = new List<String>();
            // Entries are stored as written. GetGameNote and SaveGameTimes prefix them with the
            // base directory, so they are meant to be relative paths, and their list position is
            // what GameNoteLite.XmlFileIndex refers to.
            xn = nodeList.Item(2);
            xe = (XmlElement)xn;
            nl = xe.ChildNodes;
            for (int i = 0; (i < nl.Count); i++)
            {
                GameListXmlFileList.Add(nl[i].InnerText);
            }
            /////////
            xn = nodeList.Item(3);
            xe = (XmlElement)xn;
            nl = xe.ChildNodes;
            // Only the first child of element 3 is used as the filter help text.
            ControlInfoText = nl[0].InnerText;

            xn = nodeList.Item(4);
            // The joystick settings come from element 4. The separate ui.xml is loaded at this
            // point, between the config.xml sections.
            GetJoystickInfo(xn);
            GetWindowUIArgs();



            // Element 5 holds, in order, the MAME folder, the ROM list folder, the launch
            // arguments and the Demul folder. DemulPathOri is set only here, so anything that
            // reads demul.ini before this point uses a null folder.
            xn = nodeList.Item(5);
            xe = (XmlElement)xn;
            nl = xe.ChildNodes; 
            MamepPathOri = RomFileOperation.EndAddSlash(nl[0].InnerText);
            RomsFilePathOri = RomFileOperation.EndAddSlash(nl[1].InnerText);
            LaunchArgs = (nl[2].InnerText);
            DemulPathOri = RomFileOperation.EndAddSlash(nl[3].InnerText);

            // Runs last because the sound folder it picks depends on ThemeIndex read earlier.
            IniSoundFile();
            #endregion
        }

        #region GameClass


        /// <summary>
        /// 游戏分类信息定义
        /// </summary>
        public static GameClassDef GameClass { get; private set; }

        

        #endregion

        /// <summary>
        /// 接口信息定义
        /// </summary>
        /// <param name="xn"></param>
        private static void GetJoystickInfo(XmlNode xn)
        {
            // Builds the joystick settings from the attributes of element 4 and from its first
            // nine children, then publishes the finished object through JoystickInfo in a single
            // assignment.
            var jd = new JoystickInfodef();

            XmlElement xe = (XmlElement)xn;
            XmlNodeList nl = xe.ChildNodes;
            jd.Available = bool.Parse(xe.GetAttribute("available"));
            jd.DriverType = int.Parse(xe.GetAttribute("type"));
            jd.MaxJoystickCount = int.Parse(xe.GetAttribute("maxcount"));
            // The delay is written in seconds and stored in milliseconds, so "0.5" becomes 500 and
            // "1.25" becomes 1250 after rounding.
            jd.timeautodelay = Convert.ToInt32(float.Parse(xe.GetAttribute("timeautodelay")) * 1000);
            // Unlike timeautodelay, the close-game delay is stored as the raw float from the file,
            // with no unit conversion.
            jd.timespan = float.Parse(xe.GetAttribute("closegamedelay"));
            jd.IsCombo = bool.Parse(xe.GetAttribute("iscombokey"));
            jd.PeriodTime = int.Parse(xe.GetAttribute("periodtime"));
            jd.Joystick2KeyboardDict = new Dictionary<int, Key>();
            // Code 1 is always present, mapped to Key.None, before any configured code is added. A
            // configured code that also equals 1 collides with it.
            jd.Joystick2KeyboardDict.Add(1, Key.None);

            // Children 0–7 map joystick codes to Up, Down, Left, Right, Enter, Escape, PageUp and
            // PageDown, in that order.
            var strVal = (nl[0].InnerText);
            GetJoystickValue(strVal, jd.Joystick2KeyboardDict, Key.Up);

            strVal = (nl[1].InnerText);
            GetJoystickValue(strVal, jd.Joystick2KeyboardDict, Key.Down);

            strVal = (nl[2].InnerText);
            GetJoystickValue(strVal, jd.Joystick2KeyboardDict, Key.Left);

            strVal = (nl[3].InnerText);
            GetJoystickValue(strVal, jd.Joystick2KeyboardDict, Key.Right);

            strVal = (nl[4].InnerText);
            GetJoystickValue(strVal, jd.Joystick2KeyboardDict, Key.Enter);

            strVal = (nl[5].InnerText);
            GetJoystickValue(strVal, jd.Joystick2KeyboardDict, Key.Escape);

            strVal = (nl[6].InnerText);
            GetJoystickValue(strVal, jd.Joystick2KeyboardDict, Key.PageUp);

            strVal = (nl[7].InnerText);
            GetJoystickValue(strVal, jd.Joystick2KeyboardDict, Key.PageDown);

            // Child 8 is handed whole to JoystickPressedKeyClass together with the combo flag. Its
            // text format is defined there.
            jd.JoystickPressedKey = new JoystickPressedKeyClass(nl[8].InnerText, jd.IsCombo);

            JoystickInfo = jd;
        }

        /// <summary>
        /// 获取接口配置编号相关字典
        /// </summary>
        /// <param name="strValue"></param>
        /// <param name="Dict"></param>
        /// <param name="KeyValue"></param>
        private static void GetJoystickValue(string strValue, Dictionary<int, Key> Dict, Key KeyValue)
        {
            // An empty string adds nothing, so that key has no joystick binding. Otherwise each
            // comma-separated item adds one entry, so "3,7" maps both converted codes to the same
            // key.
            if (strValue.Length == 0)
            {
                return;
            }
            int iValue;
            foreach (var s in strValue.Split(','))
            {
                iValue = JoyServer.String2JoystickCode(s);
                // Dictionary.Add throws ArgumentException if a converted code is already present,
                // including across different keys. During startup that aborts the static
                // constructor.
                Dict.Add(iValue, KeyValue);
            }
        }

        #region 获取默认的窗体和各元素尺寸
        /// <summary>
        /// 获取默认的窗体和各元素尺寸
        /// </summary>
        private static void GetWindowUIArgs()
        {
            
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(Config.GetMameForegroundDirectory() + "Resources\\ui.xml");
            XmlNodeList nodeList = xmlDoc.SelectSingleNode("configs").ChildNodes;
            XmlNode xn = nodeList.Item(0);
            XmlElement xe = (XmlElement)xn;
            XmlNodeList nl = xe.ChildNodes;

            TabFontName = nl[0].InnerText;
            TabFontSize = int.Parse(nl[1].InnerText);
            TabFontUnselectedColor = String2Color(nl[2].InnerText);
            TabFontSelectedColor = String2Color(nl[3].InnerText);

            GameListFontName = nl[4].InnerText;
            GameListFontSize = int.Parse(nl[5].InnerText);
            GameListFontUnselectedColor = String2Color(nl[6].InnerText);
            GameListFontSelectedColor = String2Color(nl[7].InnerText);
            GameListItemHeight = int.Parse(nl[8].InnerText);

            RomInfoFontName = nl[9].InnerText;
            RomInfoFontSize = int.Parse(nl[10].InnerText);
            RomInfoFontColor = String2Color(nl[11].InnerText);

            StatusbarFontName = nl[12].InnerText;
            StatusbarFontSize = int.Parse(nl[13].InnerText);
            StatusbarFontColor = String2Color(nl[14].InnerText);

            // byte.Parse limits the alpha to 0–255. A value such as 300 throws OverflowException.
            WindowAlphaChannel = byte.Parse(nl[15].InnerText);
            Line1Color = String2Color(nl[16].InnerText);
            Line2Color = String2Color(nl[17].InnerText);

            LogoHeight = int.Parse(nl[18].InnerText);
            TabHeight = int.Parse(nl[19].InnerText);
            LeftWindowWidth = int.Parse(nl[20].InnerText);
            RightWindowWidth = int.Parse(nl[21].InnerText);
            StatusBarHeight = int.Parse(nl[22].InnerText);

            LoadingWindowFontName = nl[23].InnerText;
            LoadingWindowFontSize = int.Parse(nl[24].InnerText);
            LoadingWindowFontColor = String2Color(nl[25].InnerText);

            TabTextAmplifier = double.Parse(nl[26].InnerText);
            ListTextAmplifier = double.Parse(nl[27].InnerText);

            FullscreenShowVersion = bool.Parse(nl[28].InnerText);

        }

        public static ThemeBlackWhiteSlimDef GetThemeBlackWhiteSlimUIArgs()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Uses the same layout as the main ui.xml for children 0–14. From child 15 onward, the
            // theme's own spacing values take the place of the main file's alpha, line colours and
            // widths.
            xmlDoc.Load(Config.GetMameForegroundDirectory() + "Resources\\blackwhiteslim\\ui.xml");
            XmlNodeList nodeList = xmlDoc.SelectSingleNode("configs").ChildNodes;
            XmlNode xn = nodeList.Item(0);
            XmlElement xe = (XmlElement)xn;
            XmlNodeList nl = xe.ChildNodes;

            ThemeBlackWhiteSlimDef TBWS = new ThemeBlackWhiteSlimDef();

            TBWS.TabFontName = nl[0].InnerText;
            TBWS.TabFontSize = int.Parse(nl[1].InnerText);
            TBWS.TabFontUnselectedColor = String2Color(nl[2].InnerText);
            TBWS.TabFontSelectedColor = String2Color(nl[3].InnerText);

            TBWS.GameListFontName = nl[4].InnerText;
            TBWS.GameListFontSize = int.Parse(nl[5].InnerText);
            TBWS.GameListFontUnselectedColor = String2Color(nl[6].InnerText);
            TBWS.GameListFontSelectedColor = String2Color(nl[7].InnerText);
            TBWS.GameListItemHeight = int.Parse(nl[8].InnerText);

            TBWS.RomInfoFontName = nl[9].InnerText;
            TBWS.RomInfoFontSize = int.Parse(nl[10].InnerText);
            TBWS.RomInfoFontColor = String2Color(nl[11].InnerText);

            TBWS.StatusbarFontName = nl[12].InnerText;
            TBWS.StatusbarFontSize = int.Parse(nl[13].InnerText);
            TBWS.StatusbarFontColor = String2Color(nl[14].InnerText);

            TBWS.UpSpaceHeight = int.Parse(nl[15].InnerText);
            TBWS.TabHeight = int.Parse(nl[16].InnerText);
            TBWS.TabGap = double.Parse(nl[17].InnerText);
            TBWS.GameListWidth = int.Parse(nl[18].InnerText);
            TBWS.RomInfoHeight = int.Parse(nl[19].InnerText);
            TBWS.StatusBarHeight = int.Parse(nl[20].InnerText);
            
            TBWS.ImageAlphaChannel = byte.Parse(nl[21].InnerText);

            TBWS.TabTextAmplifier = double.Parse(nl[22].InnerText);
            TBWS.ListTextAmplifier = double.Parse(nl[23].InnerText);
            return TBWS;
        }
        #endregion

        /// <summary>
        /// AppDomain.BaseDirectory normally already ends with a backslash. The check makes sure
        /// every caller can append a relative path such as "config.xml" directly.
        /// </summary>
        public static String GetMameForegroundDirectory()
        {
            string str = AppDomain.CurrentDomain.BaseDirectory;
            if (str.EndsWith("\\") == false)
            {
                str = str + "\\";
            }
            return str;
        }

        /// <summary>
        /// Builds a new tiled brush from Resources\scanlines.png on every call. The image is loaded
        /// from disk by absolute file URI.
        /// </summary>
        public static ImageBrush GetScanLineBrush()
        {
            ImageBrush ib = new ImageBrush();
            ib.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Config.GetMameForegroundDirectory() + "Resources\\scanlines.png", UriKind.Absolute));
            ib.Viewbox = new Rect(0, 0, 1, 1);
            ib.TileMode = TileMode.Tile;
            ib.AlignmentX = AlignmentX.Left;
            ib.AlignmentY = AlignmentY.Top;
            // With absolute viewport units, each tile is 1 unit wide and 4 units tall, so the
            // whole image (Viewbox 0,0,1,1) repeats every 4 device-independent pixels down the
            // target.
            ib.Viewport = new Rect(0, 0, 1, 4);
            ib.Stretch = Stretch.Uniform;
            ib.ViewportUnits = BrushMappingMode.Absolute;
            return ib;
        }

        /// <summary>
        /// Accepts "r,g,b" or "a,r,g,b". For example, "255,0,0" gives opaque red and "128,255,0,0"
        /// gives half-transparent red. An empty string, fewer than three parts, or any part that is
        /// not a byte gives opaque white.
        /// </summary>
        public static Color String2Color(String strColor)
        {
            if (strColor.Length == 0)
            {
                return System.Windows.Media.Color.FromRgb(255, 255, 255);
            }
            String[] arrStr = strColor.Split(',');
            if (arrStr.Count() < 3)
            {
                return System.Windows.Media.Color.FromRgb(255, 255, 255);
            }
            try
            {
                Byte a, r, g, b;
                // Exactly four parts puts alpha first. Three parts, or five or more, take the else
                // branch, which reads only the first three as r, g and b, so "1,2,3,4,5" gives
                // rgb(1,2,3).
                if (arrStr.Count() == 4)
                {
                    a = byte.Parse(arrStr[0]);
                    r = byte.Parse(arrStr[1]);
                    g = byte.Parse(arrStr[2]);
                    b = byte.Parse(arrStr[3]);
                    return System.Windows.Media.Color.FromArgb(a, r, g, b);
                }
                else
                {
                    r = byte.Parse(arrStr[0]);
                    g = byte.Parse(arrStr[1]);
                    b = byte.Parse(arrStr[2]);
                    return System.Windows.Media.Color.FromRgb(r, g, b);
                }
            }
            catch
            {
                // Catches format and overflow errors from byte.Parse, so "256,0,0" or "a,b,c"
                // falls back to white as well.
                return System.Windows.Media.Color.FromRgb(255, 255, 255);
            }
        }

        /// <summary>
        /// Loads the icon from the application's own resources through a pack URI, not from the
        /// base directory.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapFrame LoadWindowIcon()
        {
            Uri uri = new Uri("pack://application:,,/mamef.ico", UriKind.RelativeOrAbsolute);
            return System.Windows.Media.Imaging.BitmapFrame.Create(uri);

        }

        /// <summary>
        /// Theme 0 reads the sounds from Resources\. Any other theme value reads them from
        /// Resources\blackwhiteslim\. The array order fixes the PlaySound indexes: 1 is choose, 2
        /// is enter and 3 is type.
        /// </summary>
        public static void IniSoundFile()
        {
            String str;
            SoundPlayerArr = new SoundPlayer[3];
            if(Config.ThemeIndex == 0)
            {
                str = "Resources\\";
            }
            else
            {
                str = "Resources\\blackwhiteslim\\";
            }

            String[] strTmpArr = { str + "choose.wav", str + "enter.wav", str + "type.wav" };
           

            for(int i = 0; i < SoundPlayerArr.Length; i++)
            {
                // Application.GetContentStream resolves these relative URIs as content files of
                // the WPF application, and each stream is kept open inside its SoundPlayer.
                Uri uri = new Uri(strTmpArr[i], System.UriKind.Relative);
                StreamResourceInfo info = Application.GetContentStream(uri);
                Stream stream = info.Stream;
                SoundPlayerArr[i] = new SoundPlayer(stream);
            }



        }

        /// <summary>
        /// The index is 1-based. Out-of-range values and isPlayable == false both return without a
        /// sound. Play starts asynchronously, so the caller does not wait for the sound to finish.
        /// </summary>
        public static void PlaySound(Int32 SoundIndex, Boolean isPlayable)
        {
            if (isPlayable == false)
            {
                return;
            }
            if (SoundIndex < 1 || SoundIndex > 3)
            {
                return;
            }
            SoundPlayerArr[SoundIndex - 1].Play();
        }


        /// <summary>
        /// No CharSet is given, so these bind to the ANSI versions of the Windows profile
        /// functions.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(String section, String key, String defVal, StringBuilder retVal, int size, String filePath);
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(String section, String key, String val, String filePath);

        /// <summary>
        /// Returns Default when the key or section is missing. The 500-character buffer means
        /// longer values come back cut short.
        /// </summary>
        public static String ReadIniFileValue(String FullFilePath, String Section, String Key, String Default)
        {
            StringBuilder sb = new StringBuilder(500);
            GetPrivateProfileString(Section, Key, Default, sb, 500, FullFilePath);
            return sb.ToString();
        }

        public static void WriteIniFileValue(String FullFilePath, String Section, String Key, String Value)
        {
            WritePrivateProfileString(Section, Key, Value, FullFilePath);
        }

        /// <summary>
        /// Reads the "files" section of demul.ini in the Demul folder. romsPathsCount gives how
        /// many roms0, roms1, … keys to read. If the count is missing, the default "0" returns an
        /// empty list, and a missing romsN key falls back to ".\romsN".
        /// </summary>
        public static List<String> GetDemulRomsPath()
        {
            String strTemp = ReadIniFileValue(DemulPathOri+"demul.ini", "files", "romsPathsCount", "0");
            int intCount = int.Parse(strTemp);
            List<String> list = new List<string>();
            for(int i = 0; i < intCount; i++)
            {
                strTemp = ReadIniFileValue(DemulPathOri + "demul.ini", "files", "roms" + i.ToString(), ".\\roms" + i.ToString());
                // The value was decoded through the ANSI code page. Turning it back into those
                // bytes and decoding them as UTF-8 recovers paths that demul.ini stores in UTF-8.
                byte[] bytes = Encoding.Default.GetBytes(strTemp);
                strTemp = Encoding.UTF8.GetString(bytes);
                list.Add(strTemp);
            }
            return list;
        }

        /// <summary>
        /// Only the first byte is checked against 0xEF, the first byte of the UTF-8 byte order
        /// mark. An empty file leaves the buffer at 0 and returns false.
        /// </summary>
        public static Boolean IsUTF8File(String inFile)
        {
            FileStream file = File.Open(inFile, FileMode.Open);
            byte[] buffer = new byte[1];
            file.Read(buffer, 0, 1);
            file.Close();

            if (buffer[0] == 0xEF)
                return true;
            return false;
        }

        /// <summary>
        /// 设置鼠标的位置
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public static void SetMousePos(double x, double y)
        {
            // Convert.ToInt32 rounds half to even, so 10.5 becomes 10 and 11.5 becomes 12. Values
            // outside the int range, and NaN, throw OverflowException, and the cursor is then left
            // where it was.
            try
            {
                Int32 tx = System.Convert.ToInt32(x);
                Int32 ty = System.Convert.ToInt32(y);
                SetCursorPos( tx, ty);
            }
            catch(System.OverflowException)
            {

            }
        }

        /// <summary>
        /// 设置鼠标样式
        /// </summary>
        public static void SetMouse()
        {
            // Acts only when WindowState is 2. It always replaces the busy cursor with
            // Resources\busycursor.png, with black made transparent. MouseStatus 1 also hides the
            // cursor, 2 also swaps six more system cursors, and any other value does nothing more.
            if (WindowState != 2)
            {
                return;
            }
            System.Drawing.Bitmap bm = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(GetMameForegroundDirectory() + "Resources\\busycursor.png");
            bm.MakeTransparent(System.Drawing.Color.Black);

            IntPtr CursorIPtr;
            // Each SetSystemCursor call gets a freshly created icon handle, because the system
            // takes over the handle it is given and one handle cannot stand in for several
            // cursors.
            CursorIPtr = bm.GetHicon();
            SetSystemCursor(CursorIPtr, Config.OCR_WAIT);
            if(MouseStatus == 0)
            {
                bm.Dispose();
                return;
            }
            else if(MouseStatus == 1)
            {
                bm.Dispose();
                // The hide depends on the matching ShowCursor(true) in RestoreMouse, which also
                // runs only for WindowState 2 and MouseStatus 1.
                Config.ShowCursor(false);
                return;
            }
            else if(MouseStatus == 2)
            {
                // The same image replaces the normal, text, diagonal, horizontal, vertical and
                // move cursors, so every common cursor shape looks the same while this mode is on.
                CursorIPtr = bm.GetHicon();
                SetSystemCursor(CursorIPtr, Config.OCR_NORMAL);
                CursorIPtr = bm.GetHicon();
                SetSystemCursor(CursorIPtr, Config.OCR_IBEAM);
                CursorIPtr = bm.GetHicon();
                SetSystemCursor(CursorIPtr, Config.OCR_SIZENWSE);
                CursorIPtr = bm.GetHicon();
                SetSystemCursor(CursorIPtr, Config.OCR_SIZENESW);
                CursorIPtr = bm.GetHicon();
                SetSystemCursor(CursorIPtr, Config.OCR_SIZEWE);
                CursorIPtr = bm.GetHicon();
                SetSystemCursor(CursorIPtr, Config.OCR_SIZENS);
                CursorIPtr = bm.GetHicon();
                SetSystemCursor(CursorIPtr, Config.OCR_SIZEALL);
            }
            bm.Dispose();
        }

        /// <summary>
        /// 恢复鼠标样式
        /// </summary>
        public static void RestoreMouse()
        {
            // Mirrors SetMouse: it shows the cursor again if SetMouse hid it, then reloads the
            // whole system cursor set, which undoes every cursor SetSystemCursor replaced.
            if (WindowState != 2)
            {
                return;
            }
            if(MouseStatus == 1)
            {
                Config.ShowCursor(true);
            }
            Config.SystemParametersInfo(Config.SPI_SETCURSORS, 0, (IntPtr)0, Config.SPIF_SENDWININICHANGE);
        }

        /// <summary>
        /// 取前台窗口句柄
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// 关闭模拟器界面
        /// </summary>
        public static void CloseForegroundWindow()
        {

            // Targets whichever window is in front at the moment of the call and sends it message
            // 16 synchronously. The call returns only after that window has handled the message.
            IntPtr ParenthWnd = Config.GetForegroundWindow();
            Config.SendMessage(ParenthWnd, 16, 0, 0);
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// 获取全部信息成为GameNote类型
        /// </summary>
        /// <param name="gnl"></param>
        /// <returns></returns>
        public static GameNote GetGameNote(GameNoteLite gnl)
        {
            // Builds the full game record from the game-list XML named by XmlFileIndex. Under the
            // "mameforeground" root, child 0 holds the defaults and child 1 holds the games. Every
            // per-game value that is empty falls back to the default at the same child position.
            if (gnl == null)
            {
                return null;
            }
            XmlDocument xmlDoc = new XmlDocument();
            // The XML file is loaded again on every call, so edits to the game list are picked up
            // without a restart.
            xmlDoc.Load(GetMameForegroundDirectory() + GameListXmlFileList[gnl.XmlFileIndex]);
           
            XmlNodeList nodeList = xmlDoc.SelectSingleNode("mameforeground").ChildNodes;
            // The defaults element supplies both the fallback child values in nl and the fallback
            // emutype attribute on xe.
            XmlNode xn = nodeList.Item(0);
            
            XmlElement xe = (XmlElement)xn;
            XmlNodeList nl = xe.ChildNodes;

            ///////////////////////////////
            XmlNode xnTmp = nodeList.Item(1);
            
            XmlElement xeTmp = (XmlElement)xnTmp;
            XmlNodeList nlTmp = xeTmp.ChildNodes;

            // XmlinFileIndex is the game's position among the children of element 1, so reordering
            // the file changes which game each stored index refers to.
            XmlNode xnChild = nlTmp.Item(gnl.XmlinFileIndex);
            
            XmlElement xeChild = (XmlElement)xnChild;
            XmlNodeList nlChild = xeChild.ChildNodes;
            ///////////////////////////////

            var gntmp = new GameNote();
            gntmp.Rom = gnl.Rom;
            gntmp.Romof = gnl.Romof;
            gntmp.EnglishName = gnl.EnglishName;
            gntmp.ChineseName = gnl.ChineseName;
            gntmp.Type = gnl.Type;
            gntmp.PlayTimes = gnl.PlayTimes;

            String strTemp;

            // Child 2 is the emulator path, and its "mainexe" and "exitmode" attributes fall back
            // separately. A game can therefore override just the exit mode and inherit the path.
            strTemp = (nlChild[2].InnerText);
            if (strTemp.Length == 0)
            {
                strTemp = (nl[2].InnerText);
            }
            gntmp.EmulatorFullPath = RomFileOperation.GetFullPath(strTemp);

            // The main executable path is resolved to a full path only when it is non-empty. An
            // empty result later means there is no separate main process to wait for or close.
            strTemp = ((XmlElement)(nlChild[2])).GetAttribute("mainexe");
            if (strTemp.Length == 0)
            {
                strTemp = ((XmlElement)(nl[2])).GetAttribute("mainexe");
            }
            if (strTemp.Length > 0)
            {
                strTemp = RomFileOperation.GetFullPath(strTemp);
            }
            gntmp.MainExeFileName = (strTemp);

            strTemp = ((XmlElement)(nlChild[2])).GetAttribute("exitmode");
            if (strTemp.Length == 0)
            {
                strTemp = ((XmlElement)(nl[2])).GetAttribute("exitmode");
            }
            gntmp.ExitMode = (strTemp);

            ///////////////////////////
            String strKind = xeChild.GetAttribute("emutype");
            // A game's emutype overrides the default one. Only the exact value "mame" gets a built
            // command line, and every other type passes child 4 through unchanged.
            if (strKind.Length == 0)
            {
                strKind = (xe.GetAttribute("emutype"));
            }

            gntmp.EmuType = strKind;

            if (strKind == "mame")
            {
                strTemp = (nlChild[3].InnerText);
                if (strTemp.Length == 0)
                {
                    strTemp = (nl[3].InnerText);
                }
                if (strTemp.Length > 0)
                {
                    // Each ';'-separated ROM folder is made absolute and loses a trailing
                    // backslash. For example, "roms\;D:\extra\" might become
                    // "C:\app\roms;D:\extra", which is then wrapped as -rompath
                    // "C:\app\roms;D:\extra".
                    String[] strShuZu = strTemp.Split(';');
                    strTemp = "";
                    for (int i = 0; i < strShuZu.Count(); i++)
                    {
                        String strFullStr = RomFileOperation.GetFullPath(strShuZu[i]);
                        if(strFullStr.EndsWith("\\"))
                        {
                            strFullStr = strFullStr.Substring(0, strFullStr.Length - 1);
                        }
                        strTemp += strFullStr + ";";
                    }
                    if(strTemp.EndsWith(";"))
                    {
                        strTemp = strTemp.Substring(0, strTemp.Length - 1);
                    }
                    strTemp = " -rompath \"" + strTemp + "\"";
                }

                String strTemp2 = (nlChild[4].InnerText);
                if (strTemp2.Length == 0)
                {
                    strTemp2 = (nl[4].InnerText);
                }
                // The ROM name comes first, then the extra arguments, then the rompath option. For
                // ROM "pacman" with arguments "-window", this gives: pacman -window -rompath "…".
                // With no folders and no arguments, the result is "pacman " with a trailing space.
                strTemp = gnl.Rom + " " + strTemp2 + strTemp;


                gntmp.LaunchArgs = strTemp;
            }
            else
            {
                // Non-MAME emulators take child 4 as their whole argument string, with no ROM name
                // added.
                strTemp = (nlChild[4].InnerText);
                if (strTemp.Length == 0)
                {
                    strTemp = (nl[4].InnerText);
                }
                gntmp.LaunchArgs = strTemp;
            }


            // A per-game snapshot value is used as a complete path. A default value is treated as
            // a folder, so a default of "snap" for ROM "pacman" gives "snap\pacman.png" before it
            // is made absolute.
            strTemp = (nlChild[5].InnerText);
            if (strTemp.Length == 0)
            {
                strTemp = (nl[5].InnerText);
                if (strTemp.EndsWith("\\") == false)
                {
                    strTemp += "\\";
                }
                strTemp = strTemp + gnl.Rom + ".png";
            }
            strTemp = RomFileOperation.GetFullPath(strTemp);
            gntmp.SnapFullPath = (strTemp);

            // The title image follows the same rule as the snapshot, using child 6 and a .png
            // name.
            strTemp = (nlChild[6].InnerText);
            if (strTemp.Length == 0)
            {
                strTemp = (nl[6].InnerText);
                if (strTemp.EndsWith("\\") == false)
                {
                    strTemp += "\\";
                }
                strTemp = strTemp + gnl.Rom + ".png";


            }
            strTemp = RomFileOperation.GetFullPath(strTemp);
            gntmp.TitleFullPath = (strTemp);



            // The icon follows the same rule, using child 7 but with an .ico extension.
            strTemp = (nlChild[7].InnerText);
            if (strTemp.Length == 0)
            {
                strTemp = (nl[7].InnerText);
                if (strTemp.EndsWith("\\") == false)
                {
                    strTemp += "\\";
                }
                strTemp = strTemp + gnl.Rom + ".ico";


            }
            strTemp = RomFileOperation.GetFullPath(strTemp);
            gntmp.IconFullPath = (strTemp);


            return gntmp;
        }

        /// <summary>
        /// ExitMode "a;b" applies a to the main executable and b to the emulator, while a single
        /// value applies to both. "message" asks the process to close its main window, and any
        /// other value kills it. With "message;kill", the main executable is asked to close and the
        /// emulator is killed.
        /// </summary>
        public static void ThreadCloseGame(GameNote gn)
        {
            if (gn == null)
            {
                return;
            }
            String strExitMode = "";
            String strMainExeExitMode = "";
            // Exactly two parts uses the second for the emulator. Three or more parts fall to the
            // else branch, so both processes use the first part.
            String[] strArr = gn.ExitMode.Split(';');
            strMainExeExitMode = strArr[0];
            if (strArr.Count() == 2)
            {
                strExitMode = strArr[1];
            }
            else
            {
                strExitMode = strArr[0];
            }
            // A single process snapshot is taken and used for both searches, so processes started
            // after this point are not seen.
            System.Diagnostics.Process[] prs = System.Diagnostics.Process.GetProcesses();
            if (gn.MainExeFileName.Length > 0)
            {
                foreach(var pro in prs)
                {
                    String strTemp = "";
                    try
                    {
                        // Reading MainModule throws for processes this program cannot inspect,
                        // such as system or higher-privilege processes. The empty catch skips
                        // those processes and moves on to the next one.
                        strTemp = pro.MainModule.FileName;
                        if (strTemp == gn.MainExeFileName)
                        {
                            if (strMainExeExitMode == "message")
                            {
                                pro.CloseMainWindow();
                            }
                            else
                            {

                                pro.Kill();
                            }
                            // Gives the main executable 800 ms to react before the emulator is
                            // closed. Only the first process with a matching path is handled.
                            System.Threading.Thread.Sleep(800);
                            break;
                        }

                    }
                    catch
                    {

                    }
                }

            }

            // Paths are compared exactly, including case, against the full path that GetGameNote
            // resolved.
            if (gn.EmulatorFullPath.Length > 0)
            {
                foreach(var pro in prs)
                {
                    String strTemp = "";
                    try
                    {
                        strTemp = pro.MainModule.FileName;
                        if (strTemp == gn.EmulatorFullPath)
                        {
                            if (strExitMode == "message")
                            {
                                pro.CloseMainWindow();
                            }
                            else
                            {

                                pro.Kill();
                            }
                            break;
                        }

                    }
                    catch
                    {

                    }
                }

            }
        }

        /// <summary>
        /// 子线程启动游戏的函数
        /// </summary>
        /// <param name="obj"></param>
        public static void ThreadLaunchGame(Object obj)
        {
            // Runs on a worker thread. It starts the emulator, waits for it and for any separate
            // main executable to exit, and then passes a text report of the program, its arguments
            // and any errors to tip.ResumeUI.
            ThreadInfoPack tip = obj as ThreadInfoPack;
            GameNote gn = tip.gn;
            JoyServer joystick = tip.Joystick;
            
            Process pro = new Process();
            String strDirectory = gn.EmulatorFullPath;
            // The working directory is the emulator's own folder, so "C:\emu\mame.exe" runs in
            // "C:\emu".
            int i = strDirectory.LastIndexOf('\\');
            strDirectory = strDirectory.Substring(0, i);
            pro.StartInfo.WorkingDirectory = strDirectory;
            pro.StartInfo.FileName = gn.EmulatorFullPath;
            // The report uses Chinese labels and grows as each stage adds to it, so the callback
            // receives everything collected up to the point where the method stops.
            String res = "启动程序：\r\n" + gn.EmulatorFullPath + "\r\n\r\n";
            if (gn.LaunchArgs.Length > 0)
            {
                res += "启动参数：\r\n" + gn.LaunchArgs + "\r\n\r\n";
            }
            if (gn.MainExeFileName.Length > 0)
            {
                res += "主程序：\r\n" + gn.MainExeFileName + "\r\n\r\n";
            }
            if (gn.LaunchArgs.Length > 0)
            {
                pro.StartInfo.Arguments = gn.LaunchArgs;
            }

            if (gn.EmuType == "mame")
            {
                // Output redirection requires UseShellExecute to be false, and CreateNoWindow
                // keeps a console window from appearing for MAME.
                pro.StartInfo.UseShellExecute = false;
                pro.StartInfo.CreateNoWindow = true;
                pro.StartInfo.RedirectStandardOutput = true;
                pro.StartInfo.RedirectStandardError = true;

            }
            try
            {
                pro.Start();
            }
            catch (Exception ex)
            {
                // When the start fails, the callback receives the exception message and the method
                // returns. The joystick process handling is never started in that case.
                res += "错误信息：\r\n" + ex.Message + "\r\n\r\n";
                tip.ResumeUI.Invoke(res);
                return;
            }

            // Called only after a successful start, and paired with the StopKillProcess call just
            // before the final callback.
            joystick.KillProcess(gn);

            // Both redirected pipes are drained while the emulator runs, so it never blocks on a
            // full pipe; the error text is read after it exits.
            System.Threading.Tasks.Task<String> ErrorText = null;
            if (gn.EmuType == "mame")
            {
                pro.StandardOutput.ReadToEndAsync();
                ErrorText = pro.StandardError.ReadToEndAsync();
            }
            pro.WaitForExit();
            if (gn.EmuType == "mame")
            {
                // Result blocks until MAME has closed its error stream, which has normally
                // happened by the time the process exits.
                String strTemp = ErrorText.Result;
                if (strTemp.Length > 0)
                {
                    res += "启动程序错误信息：\r\n" + strTemp + "\r\n\r\n";

                }
            }


            // For launchers that start a separate main program, the method waits 500 ms and then
            // blocks on the first running process whose path matches, so the UI resumes only after
            // the real game ends.
            if (gn.MainExeFileName.Length > 0)
            {
                Thread.Sleep(500);
                System.Diagnostics.Process[] prs = System.Diagnostics.Process.GetProcesses();
                foreach(var pro2 in prs)
                {
                    String strTemp = "";
                    try
                    {
                        strTemp = pro2.MainModule.FileName;
                        if (strTemp == gn.MainExeFileName)
                        {
                            pro2.WaitForExit();
                            break;
                        }

                    }
                    catch
                    {

                    }
                }

            }
            // Reached on every path that started the process, so the joystick handling is always
            // stopped before the UI is resumed.
            joystick.StopKillProcess();
            tip.ResumeUI.Invoke(res);
            pro.Close();
            pro.Dispose();

        }

        //获取视频的绝对路径
        public static String GetVideoFileFullPath(GameNoteLite gnl)
        {
            // The stored video path is used if it exists. Otherwise the last three characters are
            // swapped for "mp4" and then "flv", so "video\pacman.avi" is tried as
            // "video\pacman.mp4" and then "video\pacman.flv". Any exception, such as a null record
            // or a name shorter than three characters, gives "".
            try
            {
                if (gnl.VideoFile.Length > 0 && File.Exists(gnl.VideoFile))
                {
                    return RomFileOperation.GetFullPath(gnl.VideoFile);
                }
                else
                {
                    String strTemp = gnl.VideoFile;
                    strTemp = strTemp.Substring(0, strTemp.Length - 3);
                    strTemp += "mp4";
                    if (File.Exists(strTemp))
                    {
                        return RomFileOperation.GetFullPath(strTemp);
                    }
                    strTemp = strTemp.Substring(0, strTemp.Length - 3);
                    strTemp += "flv";
                    if (File.Exists(strTemp))
                    {
                        return RomFileOperation.GetFullPath(strTemp);
                    }

                    return "";
                }
            }
            catch
            {
                return "";
            }

        }

        //保存游戏运行次数
        public static void SaveGameTimes(GameNoteLite gn)
        {
            // Writes the play count back into the game's element as a "runtime" attribute and
            // saves the whole game-list file.
            if(gn == null)
            {
                return;
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(GetMameForegroundDirectory() + GameListXmlFileList[gn.XmlFileIndex]);
            XmlNodeList nodeList = xmlDoc.SelectSingleNode("mameforeground").ChildNodes;
            
            XmlNode xnTmp = nodeList.Item(1);
            
            XmlElement xeTmp = (XmlElement)xnTmp;
            XmlNodeList nlTmp = xeTmp.ChildNodes;

            XmlNode xnChild = nlTmp.Item(gn.XmlinFileIndex);
            
            XmlElement xeChild = (XmlElement)xnChild;

            try
            {
                // Only the set-and-save step is inside the try, so a failed save is ignored
                // silently, while load or lookup errors above it still propagate to the caller.
                xeChild.SetAttribute("runtime", gn.PlayTimes.ToString());
                xmlDoc.Save(GetMameForegroundDirectory() + GameListXmlFileList[gn.XmlFileIndex]);


            }
            catch
            {
            }
        }

        /// <summary>
        /// 刷新常玩游戏盒子
        /// </summary>
        public void RefreshHotGames()
        {
            // Refills, in place, the list that GameClass maps class id -1 to. At most 100 games
            // with a non-zero play count are kept, sorted by play count from high to low, with
            // ties in ascending ChineseName order.
            int intShuZuIndex = 0;
            if (GameClass.GetIndex(-1, ref intShuZuIndex))
            {
                List<GameNoteLite> tmplistbox = ListboxItemsArr[intShuZuIndex];
                tmplistbox.Clear();
                // The query is enumerated after Clear, but it reads gamelist rather than the list
                // being cleared, so clearing first does not empty the results.
                var q = gamelist.Where(gn => { return gn.PlayTimes>0; })
                    .OrderByDescending(gn => { return gn.PlayTimes; })
                    .ThenBy(gn => { return gn.ChineseName; }).Take(100);

                foreach(var gn in q)
                {
                    tmplistbox.Add(gn);
                }
            }
        }

        //////////////////////////////////
        /// <summary>
        /// 游戏库
        /// </summary>
        public List<GameNoteLite> gamelist { get; private set; }

        /// <summary>
        /// 游戏列表的数据
        /// </summary>
        public List<GameNoteLite>[] ListboxItemsArr { get; private set; }

        /// <summary>
        /// Keeps the caller's lists by reference, so the list filled by RefreshHotGames is the same
        /// object the caller holds. The hot list is built right away.
        /// </summary>
        public Config(List<GameNoteLite> gl, List<GameNoteLite>[] gla)
        {

            gamelist = gl;
            ListboxItemsArr = gla;
            RefreshHotGames();
        }


    }
    

}

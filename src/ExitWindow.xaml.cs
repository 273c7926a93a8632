/*
 * Shows a small exit menu whose rows are Border elements in stackpanel, each wrapping a TextBlock.
 * Up and Down arrows move the highlight with wrap-around, and a click moves it to the clicked row.
 * Enter or a double-click confirms the highlighted row, stores its position in SelectIndex and
 * closes the window. _Index tracks the highlighted row, while SelectIndex changes only on
 * confirmation. Config decides whether a scan-line mask is applied and whether the shutdown and
 * restart rows are shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace EmulatorFrontend
{
    /// <summary>
    /// ExitWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ExitWindow : Window
    {

        //ウィンドウのサイズ
        public int WindowWidth = 180;
        public int WindowHeight = 180;
        /// <summary>
        /// Position of the highlighted row in stackpanel.Children; it starts at 0, which matches
        /// the row Window_Loaded highlights.
        /// </summary>
        private int _Index;


        /// <summary>
        /// ExitWindowクラスのコンストラクタ
        /// </summary>
        public ExitWindow()
        {
            InitializeComponent();

            if (Config.WindowScanLine)
            {
                this.OpacityMask = Config.GetScanLineBrush();
            }

            // Removing these two rows lowers Children.Count, which SelectNext uses for
            // wrap-around, so navigation covers only the rows that remain.
            if (!Config.isShowShutDown)
            {

                //Config設定でシャットダウンが非表示の場合
                stackpanel.Children.Remove(shutdownborder);
                stackpanel.Children.Remove(restartborder);
                //ウィンドウサイズを調整
                this.Height -= 90;


            }

            // Until a row is confirmed, SelectIndex stays 0, the same value as confirming the
            // first row.
            SelectIndex = 0;

        }

        public int SelectIndex { private set; get; }

        /// <summary>
        /// Handling these keys in the preview phase and setting Handled stops them from being
        /// routed further.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Down)
            {
                SelectNext(true);
                e.Handled = true;
            }

            else if (e.Key == Key.Up)
            {
                SelectNext(false);
                e.Handled = true;
            }

            else if (e.Key == Key.Return)
            {
                DoSelection();
                e.Handled = true;
            }

        }


        /// <summary>
        /// The confirm sound plays only for row 0.
        /// </summary>
        private void DoSelection()
        {

            //再び戻る場合は決定音
            if (_Index == 0)
            {
                Config.PlaySound(2, Config.isSound);
            }
           
            SelectIndex = _Index;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Expects the first child to be a Border holding a TextBlock, and gives it the
            // highlighted look with a fixed 1.1 scale instead of the animation Select uses.
            Border targetBorder = stackpanel.Children[0] as Border;
            TextBlock t1 = targetBorder.Child as TextBlock;

            targetBorder.Background = GetBitmapBrush();
            t1.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            t1.FontSize = 22;
            t1.RenderTransformOrigin = new Point(0.5, 0.6);
            ScaleTransform scale = new ScaleTransform();
            scale.ScaleX = 1.1;
            scale.ScaleY = 1.1;
            t1.RenderTransform = scale;


        }

        private ImageBrush GetBitmapBrush()
        {
            // A new brush is built on every call; a Viewport of 0,0,1,1 in the default relative
            // units stretches one copy of the image over the whole border.
            Uri source = new Uri("pack://application:,,/Resources/selecteditem.png");
            BitmapImage image = new BitmapImage(source);
            var brush = new ImageBrush(image);
            brush.Viewport = new Rect(0, 0, 1, 1);

            return brush;
        }


        /// <summary>
        /// 次に進む
        /// </summary>
        /// <param name="IsDownDirection"></param>
        private void SelectNext(bool IsDownDirection)
        {
            // With 4 rows and _Index 3, Down gives 4, which equals Count, so it wraps to 0; with
            // _Index 0, Up gives -1, which wraps to 3.
            int n = this._Index;

            if (IsDownDirection)
            {
                n++;
                if (n == stackpanel.Children.Count)
                {
                    n = 0;
                }
            }
            else
            {
                n--;
                if (n < 0)
                {
                    n = stackpanel.Children.Count - 1;
                }
            }
            this.Select(n);
        }

        /// <summary>
        /// 指定した行を反転表示する
        /// </summary>
        /// <param name="ItemNo"></param>
        private void Select(int ItemNo)
        {
            // Choosing the row that is already highlighted returns early, so no sound plays and
            // nothing is restyled.
            if (ItemNo == _Index)
            {
                return;
            }

            Config.PlaySound(1, Config.isSound);
            Border oldFrame = stackpanel.Children[this._Index] as Border;

            TextBlock oldText = oldFrame.Child as TextBlock;

            Border frame = stackpanel.Children[ItemNo] as Border;
            TextBlock newText = frame.Child as TextBlock;

            oldFrame.Background = Brushes.Transparent;
            frame.Background = GetBitmapBrush();
            oldText.Foreground = new SolidColorBrush(Color.FromRgb(192, 192, 192));
            newText.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));

            // A single clock drives both ScaleX and ScaleY, so the text grows evenly from 1 to 1.1
            // over 0.2 seconds.
            DoubleAnimation anim1 = new DoubleAnimation();
            anim1.From = 1;
            anim1.To = 1.1;
            anim1.Duration = new Duration(TimeSpan.FromSeconds(0.2));
            ScaleTransform scale = new ScaleTransform();
            newText.RenderTransform = scale;
            newText.RenderTransformOrigin = new Point(0.5, 0.6);
            AnimationClock scaleAnimationClock = anim1.CreateClock();
            scale.ApplyAnimationClock(ScaleTransform.ScaleXProperty, scaleAnimationClock);
            scale.ApplyAnimationClock(ScaleTransform.ScaleYProperty, scaleAnimationClock);
            // Clearing the old transform returns the previous row's text to normal size.
            oldText.RenderTransform = null;

            // Updated last because the old row is looked up above with the previous value.
            this._Index = ItemNo;
        }

        private void ItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The first click of a double-click arrives with ClickCount 1 and has already
            // highlighted this row, so DoSelection confirms the clicked row.
            if (e.ClickCount == 2)
            {
                DoSelection();
                return;
            }

            Border Frame = sender as Border;
            int n = stackpanel.Children.IndexOf(Frame);

            Select(n);

        }


    }
}

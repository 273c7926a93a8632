using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EmulatorFrontend
{
    /// <summary>
    /// 游戏分类标签
    /// A horizontal row of category captions, one for each game list. SelectedItem holds the
    /// list of the selected caption; the windows bind the game list and the rom count to it.
    /// </summary>
    public class MyTab : StackPanel
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(List<GameNoteLite>), typeof(MyTab));

        public List<GameNoteLite> SelectedItem
        {
            get { return (List<GameNoteLite>)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public double ItemHeight { get; set; }
        public String FontName { get; set; }
        public double TabFontSize { get; set; }
        public Color selectedforegroundclr;
        public Color unselectedforegroundclr;

        private List<GameNoteLite>[] ItemsArr = new List<GameNoteLite>[0];
        private int _Index = 0;

        public MyTab()
        {
            Orientation = Orientation.Horizontal;
        }

        /// <summary>
        /// 标签之间的间隔
        /// </summary>
        protected virtual double TabGap
        {
            get { return 20; }
        }

        /// <summary>
        /// 选中标签的放大系数
        /// </summary>
        protected virtual double TextAmplifier
        {
            get { return Config.TabTextAmplifier; }
        }

        /// <summary>
        /// One caption per list, named after the game class at the same position. The first
        /// caption is selected.
        /// </summary>
        public void IniItems(List<GameNoteLite>[] lists)
        {
            ItemsArr = lists;
            Children.Clear();
            for (int i = 0; i < lists.Length; i++)
            {
                TextBlock txtblk = new TextBlock();
                txtblk.Text = Config.GameClass.GetName(i);
                txtblk.FontFamily = new FontFamily(FontName);
                txtblk.FontSize = TabFontSize;
                txtblk.VerticalAlignment = VerticalAlignment.Center;
                // The origin sits slightly below centre, as in ExitWindow, so the enlarged
                // caption grows mostly upward.
                txtblk.RenderTransformOrigin = new Point(0.5, 0.6);
                Border frame = new Border();
                frame.Height = ItemHeight;
                frame.Margin = new Thickness(TabGap / 2, 0, TabGap / 2, 0);
                frame.Child = txtblk;
                Children.Add(frame);
            }
            _Index = 0;
            Select(0);
        }

        /// <summary>
        /// true moves one caption left, false one caption right; both ends wrap around.
        /// </summary>
        public void SelectNext(bool IsLeftDirection)
        {
            int n = IsLeftDirection ? _Index - 1 : _Index + 1;
            if (n < 0)
                n = ItemsArr.Length - 1;
            else if (n == ItemsArr.Length)
                n = 0;
            Select(n);
        }

        /// <summary>
        /// The game class id of the selected caption.
        /// </summary>
        public int GetSelectedItemID()
        {
            return Config.GameClass.GetID(_Index);
        }

        private void Select(int ItemNo)
        {
            if (ItemsArr.Length == 0)
                return;

            TextBlock oldText = (TextBlock)((Border)Children[_Index]).Child;
            oldText.Foreground = new SolidColorBrush(unselectedforegroundclr);
            oldText.RenderTransform = null;

            TextBlock newText = (TextBlock)((Border)Children[ItemNo]).Child;
            newText.Foreground = new SolidColorBrush(selectedforegroundclr);
            newText.RenderTransform = new ScaleTransform(TextAmplifier, TextAmplifier);

            _Index = ItemNo;
            SelectedItem = ItemsArr[ItemNo];
        }
    }
}

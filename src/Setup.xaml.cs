/*
 * Shows a two-column grid of the nine joystick actions, each with the text stored for it in
 * config.xml, and writes the edited texts back to that file on save. The document is loaded once
 * in Window_Loaded and kept in xmlDoc, so Save_Click edits the same node list that was displayed
 * and depends on Window_Loaded having run first. JoystickServer becomes the DataContext, so it
 * must be set before the window loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace EmulatorFrontend
{
    /// <summary>
    /// 手柄设置窗口
    /// Edits the input names of config.xml's joystick node, children 0 to 8. Config reads them
    /// once, so they take effect at the next start.
    /// </summary>
    public partial class Setup : Window
    {
        public JoyServer JoystickServer;

        /// <summary>
        /// Row i edits child i of the joystick node, so this order must match the order of those
        /// children in config.xml.
        /// </summary>
        private static readonly String[] KeyNames = { "上 (Up)", "下 (Down)", "左 (Left)", "右 (Right)", "确定 (Enter)", "退出 (Escape)", "上翻页 (PageUp)", "下翻页 (PageDown)", "关闭游戏 (close game)" };
        private TextBox[] KeyTextBoxes = new TextBox[KeyNames.Length];
        private XmlDocument xmlDoc = new XmlDocument();
        private XmlNodeList JoystickNodes;

        public Setup()
        {
            InitializeComponent();
        }

        private String ConfigFile
        {
            get { return Config.GetMameForegroundDirectory() + "config.xml"; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = JoystickServer;

            // The joystick node is item 4 of config.xml, as Config reads it.
            xmlDoc.Load(ConfigFile);
            JoystickNodes = xmlDoc.SelectSingleNode("configs").ChildNodes.Item(4).ChildNodes;
            for (int i = 0; i < KeyNames.Length; i++)
            {
                KeyGrid.RowDefinitions.Add(new RowDefinition());
                TextBlock label = new TextBlock();
                label.Text = KeyNames[i];
                label.VerticalAlignment = VerticalAlignment.Center;
                label.Margin = new Thickness(0, 2, 10, 2);
                Grid.SetRow(label, i);
                KeyGrid.Children.Add(label);

                KeyTextBoxes[i] = new TextBox();
                KeyTextBoxes[i].Text = JoystickNodes[i].InnerText;
                KeyTextBoxes[i].Margin = new Thickness(0, 2, 0, 2);
                Grid.SetRow(KeyTextBoxes[i], i);
                Grid.SetColumn(KeyTextBoxes[i], 1);
                KeyGrid.Children.Add(KeyTextBoxes[i]);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < KeyNames.Length; i++)
            {
                JoystickNodes[i].InnerText = KeyTextBoxes[i].Text;
            }
            // Save rewrites the whole file from the copy loaded when the window opened, including
            // nodes this window never touched.
            xmlDoc.Save(ConfigFile);
            Close();
        }
    }
}

/*
 * Turns the values that the windows bind into display texts and images. A selected game note
 * becomes one of its names, a zero-based index and a list become the "n" and "/total" halves of a
 * rom counter, and a joystick count becomes a status picture. Every converter works one way only,
 * because the shared base throws on ConvertBack. The name converters share one null check in
 * GameNoteConverter. The two joystick image converters differ only in the folder they read from.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace EmulatorFrontend
{
    /// <summary>
    /// Base of the one-way converters that the windows bind their info and status texts with.
    /// </summary>
    public abstract class OneWayConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A two-way binding that reaches ConvertBack fails here, so bindings with these
            // converters must be one-way.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The selected GameNoteLite to one of its texts; "" for no selection.
    /// </summary>
    public abstract class GameNoteConverter : OneWayConverter
    {
        protected abstract String GetText(GameNoteLite gn);

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GameNoteLite gn = value as GameNoteLite;
            // The "as" cast also turns a value of any other type into "", not only null.
            return gn == null ? "" : GetText(gn);
        }
    }

    public class GameNoteToRomNameConverter : GameNoteConverter
    {
        protected override String GetText(GameNoteLite gn)
        {
            return gn.Rom;
        }
    }

    public class GameNoteToEnglishNameConverter : GameNoteConverter
    {
        protected override String GetText(GameNoteLite gn)
        {
            return gn.EnglishName;
        }
    }

    public class GameNoteToChineseNameConverter : GameNoteConverter
    {
        protected override String GetText(GameNoteLite gn)
        {
            return gn.ChineseName;
        }
    }

    /// <summary>
    /// The list's SelectedIndex, counted from 0, shown counted from 1.
    /// </summary>
    public class SelectedIndexToRomIndexConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This unboxes directly, so the bound value must be an int; a SelectedIndex of -1
            // (nothing selected) shows as "0".
            return ((int)value + 1).ToString();
        }
    }

    public class RomListToRomCountConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<GameNoteLite> list = value as List<GameNoteLite>;
            // Together with the index converter this shows, for example, "3" and "/12"; a missing
            // list shows "/0".
            return "/" + (list == null ? 0 : list.Count).ToString();
        }
    }

    /// <summary>
    /// 手柄状态图像
    /// joystick0.png with no joystick connected, else joystick1.png, read from the program
    /// folder as the default image is. null when the file can't be read.
    /// </summary>
    public class JoystickCountToJoystickImageSourceConverter : OneWayConverter
    {
        protected virtual String ImageFolder
        {
            get { return "Resources\\"; }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any nonzero count, for example 2, picks joystick1.png.
            String strFile = Config.GetMameForegroundDirectory() + ImageFolder + ((int)value == 0 ? "joystick0.png" : "joystick1.png");
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // The file is read whole into memory, so the bitmap holds no open file; Freeze
                // makes the image read-only and usable from any thread.
                image.StreamSource = new MemoryStream(File.ReadAllBytes(strFile));
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch
            {
                // A missing or unreadable file gives no image instead of an exception inside the
                // binding.
                return null;
            }
        }
    }

    public class BWSThemeJoystickCountToJoystickImageSourceConverter : JoystickCountToJoystickImageSourceConverter
    {
        protected override String ImageFolder
        {
            get { return "Resources\\blackwhiteslim\\"; }
        }
    }
}

using System;

namespace EmulatorFrontend
{
    /// <summary>
    /// 黑白主题的游戏分类标签
    /// MyTab with the gap and the scale of the black-white-slim theme.
    /// </summary>
    public class BWSThemeTab : MyTab
    {
        protected override double TabGap
        {
            get { return Config.ThemeBlackWhiteSlim.TabGap; }
        }

        protected override double TextAmplifier
        {
            get { return Config.ThemeBlackWhiteSlim.TabTextAmplifier; }
        }
    }
}

using System;
using System.Resources;

namespace EmulatorFrontend.Properties
{
    /// <summary>
    /// Strongly typed access to the strings of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("EmulatorFrontend.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static String AppChineseName
        {
            get { return ResourceManager.GetString("AppChineseName"); }
        }

        internal static String AppEnglishName
        {
            get { return ResourceManager.GetString("AppEnglishName"); }
        }

        internal static String VersionString
        {
            get { return ResourceManager.GetString("VersionString"); }
        }
    }
}

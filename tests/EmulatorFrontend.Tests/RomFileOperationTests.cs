/*
 * Tests RomFileOperation against a temporary game list XML and a temporary ROM folder. The common
 * element supplies default snap, title, icon and video folders. A game with empty media elements
 * gets each path built from that folder, its ROM name and a fixed extension. The private scan
 * method is called by reflection.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EmulatorFrontend;
using Xunit;

namespace EmulatorFrontend.Tests
{
    public class RomFileOperationTests
    {
        /// <summary>
        /// The title folder has no trailing backslash while the other folders do, so both ways of
        /// joining a folder and a file name are covered.
        /// </summary>
        private const string ListXml =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<mameforeground>" +
            "<common name=\"\" romof=\"\" type=\"\" runtime=\"\" coindelay=\"10\" playtime=\"-1\" emutype=\"mame\">" +
            "<enname /><cnname /><launcher mainexe=\"\" exitmode=\"message\">mamep\\mamep.exe</launcher><rompath>roms\\</rompath><args />" +
            "<snappath>snap\\</snappath><titlepath>titles</titlepath><iconpath>icons\\</iconpath><videopath>videos\\</videopath>" +
            "</common>" +
            "<games>" +
            "<game name=\"sf2\" romof=\"\" type=\"1\" runtime=\"0\" coindelay=\"\" playtime=\"\" emutype=\"\">" +
            "<enname>Street Fighter II</enname><cnname>街头霸王2</cnname><launcher mainexe=\"\" exitmode=\"\" /><rompath /><args />" +
            "<snap /><title /><icon /><video /></game>" +
            "<game name=\"kof98\" romof=\"neogeo\" type=\"3\" runtime=\"12\" coindelay=\"\" playtime=\"\" emutype=\"\">" +
            "<enname>The King of Fighters '98</enname><cnname>拳皇98</cnname><launcher mainexe=\"\" exitmode=\"\" /><rompath /><args />" +
            "<snap>own\\kof98.png</snap><title /><icon /><video /></game>" +
            "</games>" +
            "</mameforeground>";

        [Fact]
        public void AddGamesToListReadsGamesAndFillsMediaPathsFromTheCommonFolders()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(file, ListXml);
            List<GameNoteLite> list = new List<GameNoteLite>();
            try
            {
                RomFileOperation.AddGamesToList(list, file, 3);
            }
            finally
            {
                File.Delete(file);
            }

            Assert.Equal(2, list.Count);
            GameNoteLite sf2 = list[0];
            GameNoteLite kof = list[1];
            Assert.Equal("sf2", sf2.Rom);
            Assert.Equal("Street Fighter II", sf2.EnglishName);
            Assert.Equal("街头霸王2", sf2.ChineseName);
            Assert.Equal("neogeo", kof.Romof);
            // Type and PlayTimes come from the type and runtime attributes, so sf2 gets 0 and
            // kof98 gets 12.
            Assert.Equal(1, sf2.Type);
            Assert.Equal(3, kof.Type);
            Assert.Equal(0, sf2.PlayTimes);
            Assert.Equal(12, kof.PlayTimes);
            // XmlFileIndex is the number passed in (3), while XmlinFileIndex is the game's
            // position in the file, 0 and then 1.
            Assert.Equal(3, sf2.XmlFileIndex);
            Assert.Equal(3, kof.XmlFileIndex);
            Assert.Equal(0, sf2.XmlinFileIndex);
            Assert.Equal(1, kof.XmlinFileIndex);

            // Relative folders resolve against the current directory, and "titles" gains a
            // backslash before sf2.png. kof98's own snap path is kept as written.
            Assert.Equal(Path.GetFullPath("snap\\") + "sf2.png", sf2.SnapFile);
            Assert.Equal(Path.GetFullPath("titles") + "\\sf2.png", sf2.TitleFile);
            Assert.Equal(Path.GetFullPath("icons\\") + "sf2.ico", sf2.IconFile);
            Assert.Equal(Path.GetFullPath("videos\\") + "sf2.avi", sf2.VideoFile);
            Assert.Equal("own\\kof98.png", kof.SnapFile);

            // The file was already deleted, so this call must return without throwing and leave
            // both games in the list.
            RomFileOperation.AddGamesToList(list, file, 4);
            Assert.Equal(2, list.Count);
        }

        [Fact]
        public void RomScanDropsExtensionsOfAnyLength()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "mslug"));
            foreach (string name in new[] { "sf2.zip", "kof98.7z", "ab" })
                File.WriteAllText(Path.Combine(dir, name), "");
            MethodInfo scan = typeof(RomFileOperation).GetMethod("GetExistedRomsFileList", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                List<string> roms = (List<string>)scan.Invoke(null, new object[] { dir });
                // Both .zip and .7z are dropped, a file with no extension keeps its name, and a
                // subfolder counts as a ROM. The names are expected in alphabetical order.
                Assert.Equal(new[] { "ab", "kof98", "mslug", "sf2" }, roms);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}

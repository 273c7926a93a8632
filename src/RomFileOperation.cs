/*
 * Builds and reads the game list XML files. On load, a missing MAME or Demul list is generated by
 * matching the names of files and folders found in the ROM folders against a ROM dictionary XML.
 * Each requested list file is then read into light game entries, and any media path left empty
 * falls back to the folder in the file's common node. Reading depends on the layout the generators
 * write: common is the root's first child and games its second. Both nodes list their children as
 * English name, Chinese name, launcher, ROM path, arguments, snap, title, icon and video, in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;


namespace EmulatorFrontend
{
    static class RomFileOperation
    {

		//获得已存在的roms文件列表
	  private static List<string> GetExistedRomsFileList(string RomDirectory)
      {
			
			// Collects lowercase ROM names, with no duplicates and sorted, so they can be looked
			// up against dictionary keys.
			List<string> ControlledRomsFile = new List<string>();				

			//循环处理多路径
			string[] paths = RomDirectory.Split(';');
			// The directory string may hold several folders separated by ';', for example
			// "C:\roms;D:\roms"; folders that do not exist are skipped.
			for(int i=0; i<paths.Length; i++)
			{
				if( Directory.Exists(paths[i]) == false )
					continue;

				//添加子目录中的Rom（不含扩展名）
				foreach( string subpath in Directory.GetDirectories(paths[i]) )
				{
					// A subfolder counts as a ROM by its folder name alone.
					FileInfo info = new FileInfo(subpath);
					string name = info.Name.ToLower();
					if( ControlledRomsFile.Contains( name ) == false )
						ControlledRomsFile.Add( name );
				}

				//添加在rom目录的rom（含扩展名）
				foreach( string subpath in Directory.GetFiles(paths[i]) )
				{
					FileInfo info = new FileInfo(subpath);
					// Hidden files are not counted as ROMs.
					if( (info.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
						continue;

					string name = info.Name.ToLower();
					// The extension is dropped, for example "sf2.zip" and "sf2.7z" become "sf2".
					name = Path.GetFileNameWithoutExtension(name);
					if( ControlledRomsFile.Contains( name ) == false )
						ControlledRomsFile.Add( name );
				}
			}

			ControlledRomsFile.Sort();
			return ControlledRomsFile;
		}

	  /// <summary>
	  /// 获取Mame字典中的Rom信息（包含在已存在Rom列表中的信息）
	  /// </summary>
	  /// <returns>Rom信息（包含在已存在Rom列表中的信息）</returns>
      private static List<GameNoteLite> GetRomInfoList(string RomDirectory, string RomDict)
	  {

			// Result keeps the order of the sorted existing-name list and holds only games that
			// are both on disk and in the dictionary.
			List<string> ExistedRomsFile = GetExistedRomsFileList(RomDirectory);	//获得已存在Rom列表			
			List<GameNoteLite> NoteList = new List<GameNoteLite>();					//Rom游戏信息列表
			if( ExistedRomsFile == null)
				return NoteList;

			//利用Rom字典文件，返回有效的游戏信息列表
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			// The dictionary is read from the executable folder.
			doc.Load(Config.GetMameForegroundDirectory() + RomDict);

			// The dictionary's root must be a games node whose children are all elements; any
			// other node type makes the cast below throw.
			XmlNodeList games = doc.SelectSingleNode("games").ChildNodes;
			SortedList<String, GameNoteLite> NoteIndex = new SortedList<String, GameNoteLite>();		//游戏信息名字排序表

			//按读取的XML，生成游戏信息列表
			foreach (XmlNode node in games)
			{
				XmlElement el = (XmlElement)node;
				GameNoteLite note = new GameNoteLite();
				
				note.Rom = el.GetAttribute("name");
				note.Romof = el.GetAttribute("romof");
				// The dictionary's args attribute rides in VideoFile so the Demul generator can
				// write it out as the game's arguments.
				note.VideoFile = el.GetAttribute("args");				
				XmlNodeList childlist = el.ChildNodes;

				// Child order is fixed: English name, Chinese name, then a numeric type; a
				// non-numeric type makes int.Parse throw.
				note.EnglishName = childlist[0].InnerText;	//英文名
				note.ChineseName = childlist[1].InnerText;	//中文名
				note.Type = int.Parse( childlist[2].InnerText );

				// A second dictionary entry with the same name makes Add throw.
				NoteIndex.Add(note.Rom, note);	//加入字符串名字排序表
			} 


			//按照已存在文件列表，返回列表
			foreach(string subpath in ExistedRomsFile)
			{
				// Keys are the dictionary's name attribute as written, and the lookup is
				// case-sensitive against the lowercased disk names.
				if( NoteIndex.ContainsKey(subpath)){
					GameNoteLite note = NoteIndex[subpath];
					NoteList.Add(note);
				}
			}

			ExistedRomsFile.Clear();

			return NoteList;

		}

      

        /// <summary>
        /// 生成Xml游戏列表文件
        /// </summary>
		private static void CreateMamepGameList(string RomDirectory)
        {

		  //如果没有，则创建一个
		  List<GameNoteLite> NoteList = GetRomInfoList(RomDirectory, "MameRomDict.xml");
		  

          //创建xml模版：common节点、games节点
          XmlDocument doc = new XmlDocument();
          //写入XML文件头
          XmlNode node = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
          // The declaration node is created with empty version and encoding arguments, before the
          // root element is added.
          doc.AppendChild(node);

          //创建根元素<mameforeground>
          XmlElement rootElement = doc.CreateElement("", "mameforeground", "");
          doc.AppendChild(rootElement);

          //创建<common>节点
          XmlNode mainnote = doc.SelectSingleNode("mameforeground");
          XmlElement commonnote = doc.CreateElement("common");
          commonnote.SetAttribute("name", "");					//游戏机モデル
          commonnote.SetAttribute("romof", "");                 //游戏机モデル
          commonnote.SetAttribute("type", "");                  //游戏机类型
          commonnote.SetAttribute("runtime", "");               //运行次数
          // Common defaults: coin delay 10 and play time -1; per-game empty values leave these to
          // the common node.
          commonnote.SetAttribute("coindelay", "10");           //投币间隔
          commonnote.SetAttribute("playtime", "-1");            //游戏时间
		  commonnote.SetAttribute("emutype", "mame");
          
          
          //创建<enname>节点
          XmlElement EnnameElement = doc.CreateElement("enname");
          EnnameElement.InnerText = "";
          commonnote.AppendChild(EnnameElement);

          //创建<cnname>节点
          XmlElement CnnameElement = doc.CreateElement("cnname");
          CnnameElement.InnerText = "";
          commonnote.AppendChild(CnnameElement);

          //创建<launcher>节点
          XmlElement launcherElement = doc.CreateElement("launcher");
		  launcherElement.SetAttribute("mainexe", "");
		  launcherElement.SetAttribute("exitmode", "message");
		  // Launcher text is the MAME folder joined directly to the executable name, so the
		  // configured folder needs its trailing separator.
		  launcherElement.InnerText = Config.MamepPathOri +"mamep.exe";
          commonnote.AppendChild(launcherElement);

          //创建<rompath>节点
          XmlElement RompathElement = doc.CreateElement("rompath");
		  // MAME games share the configured ROM path and launch arguments through the common node.
		  RompathElement.InnerText = Config.RomsFilePathOri;
          commonnote.AppendChild(RompathElement);

          //创建<args>节点
          XmlElement ArgElement = doc.CreateElement("args");
          ArgElement.InnerText = Config.LaunchArgs;
          commonnote.AppendChild(ArgElement);

          //创建<snappath>节点
          XmlElement SnapElement = doc.CreateElement("snappath");
          SnapElement.InnerText = Config.SnapFilesPathOri;
          commonnote.AppendChild(SnapElement);

          //创建<titlepath>节点
          XmlElement TitleElement = doc.CreateElement("titlepath");
          TitleElement.InnerText = Config.TitleFilesPathOri;
          commonnote.AppendChild(TitleElement);

          //创建<iconpath>节点
          XmlElement IconElement = doc.CreateElement("iconpath");
          IconElement.InnerText = Config.IconFilePathOri;
          commonnote.AppendChild(IconElement);

          //创建<videopath>节点
          XmlElement videoElement = doc.CreateElement("videopath");
          videoElement.InnerText = Config.VideoFilePathOri;
          commonnote.AppendChild(videoElement);

          //添加<common>节点
          mainnote.AppendChild(commonnote);

          //创建<games>节点
          XmlElement gamesnote = doc.CreateElement("games");
          mainnote.AppendChild(gamesnote);


		  //读取rom字典，在在已存在列表里的开始加入
		  XmlNodeList gameslist = doc.SelectSingleNode("mameforeground").ChildNodes;

		  // Only games found on disk and in the dictionary get a game node.
		  for(int i=0; i< NoteList.Count; i++)
		  {

			  GameNoteLite RomNote = NoteList[i];

			  // Item(1) is the games node, because common was appended before it.
			  XmlNode node1 = gameslist.Item(1);

			  //创建<game>节点
			  XmlElement gname = doc.CreateElement("game");
			  // Names are lowercased to match how the ROM scan spells them.
			  gname.SetAttribute("name", RomNote.Rom.ToLower());					//游戏机モデル
			  gname.SetAttribute("romof", RomNote.Romof.ToLower());					//游戏机モデル
			  gname.SetAttribute("type", RomNote.Type.ToString());					//游戏机类型
			  // Play count starts at 0; the reader parses this value, so it must stay numeric.
			  gname.SetAttribute("runtime", "0");					//运行次数
			  gname.SetAttribute("coindelay", "");					//投币间隔
			  gname.SetAttribute("playtime", "");					//游戏时间
			  gname.SetAttribute("emutype", "");
          
			  //创建<enname>节点
			  XmlElement gEnnameElement = doc.CreateElement("enname");
			  gEnnameElement.InnerText = RomNote.EnglishName;
			  gname.AppendChild(gEnnameElement);                          

			  //创建<cnname>节点
			  XmlElement gCnnameElement = doc.CreateElement("cnname");
			  gCnnameElement.InnerText = RomNote.ChineseName;
			  gname.AppendChild(gCnnameElement);

			  //创建<launcher>节点
			  XmlElement gemuElement = doc.CreateElement("launcher");
              gemuElement.SetAttribute("mainexe", "");
              gemuElement.SetAttribute("exitmode", "");
              gemuElement.InnerText = "";
			  gname.AppendChild(gemuElement);

			  //创建<rompath>节点
			  XmlElement gromElement = doc.CreateElement("rompath");
			  gromElement.InnerText = "";
			  gname.AppendChild(gromElement);

			  //创建<args>节点
			  XmlElement gargElement = doc.CreateElement("args");
			  gargElement.InnerText = "";
			  gname.AppendChild(gargElement);

			  //创建<snap>节点
			  XmlElement gsnapElement = doc.CreateElement("snap");
			  gsnapElement.InnerText = "";
			  gname.AppendChild(gsnapElement);                          

			  //创建<title>节点
			  XmlElement gtitleElement = doc.CreateElement("title");
			  gtitleElement.InnerText = "";
			  gname.AppendChild(gtitleElement);

			  //创建<icon>节点
			  XmlElement giconElement = doc.CreateElement("icon");
			  giconElement.InnerText = "";
			  gname.AppendChild(giconElement);

			  //创建<video>节点
			  XmlElement gvideoElement = doc.CreateElement("video");
			  gvideoElement.InnerText = "";
			  gname.AppendChild(gvideoElement);
          
			  //添加<game>节点
			  node1.AppendChild(gname);

		  }

		  //保存XML文档
		  doc.Save(Config.GetMameForegroundDirectory() + @"MameRomList.xml");
          NoteList.Clear();

        }



		//生成Xml游戏列表文件
		private static void CreateDemulGameList(string RomDirectory)
        {
		  //如果没有，则创建一个
		  List<GameNoteLite> NoteList = GetRomInfoList(RomDirectory, "DemulRomDict.xml");

          //创建xml模版：common节点、games节点
          XmlDocument doc = new XmlDocument();
          //写入XML文件头
          XmlNode node = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
          doc.AppendChild(node);

          //创建根元素<mameforeground>
          XmlElement rootElement = doc.CreateElement("", "mameforeground", "");
          doc.AppendChild(rootElement);

          //创建<common>节点
          XmlNode mainnote = doc.SelectSingleNode("mameforeground");
          XmlElement commonnote = doc.CreateElement("common");
          commonnote.SetAttribute("name", "");					//游戏机モデル
          commonnote.SetAttribute("romof", "");                 //游戏机モデル
          commonnote.SetAttribute("type", "");                  //游戏机类型
          commonnote.SetAttribute("runtime", "");               //运行次数
          commonnote.SetAttribute("coindelay", "10");           //投币间隔
          commonnote.SetAttribute("playtime", "-1");            //游戏时间
		  // The Demul list differs from the MAME one in its emulator type, launcher and empty
		  // common ROM path and arguments, and in per-game arguments taken from the dictionary.
		  commonnote.SetAttribute("emutype", "demul");
          
          
          //创建<enname>节点
          XmlElement EnnameElement = doc.CreateElement("enname");
          EnnameElement.InnerText = "";
          commonnote.AppendChild(EnnameElement);

          //创建<cnname>节点
          XmlElement CnnameElement = doc.CreateElement("cnname");
          CnnameElement.InnerText = "";
          commonnote.AppendChild(CnnameElement);

          //创建<launcher>节点
          XmlElement launcherElement = doc.CreateElement("launcher");
		  launcherElement.SetAttribute("mainexe", "");
		  launcherElement.SetAttribute("exitmode", "message");
		  // Same direct join as the MAME launcher, using the Demul folder.
		  launcherElement.InnerText = Config.DemulPathOri +"demul.exe";
          commonnote.AppendChild(launcherElement);

          //创建<rompath>节点
          XmlElement RompathElement = doc.CreateElement("rompath");
		  RompathElement.InnerText = "";
          commonnote.AppendChild(RompathElement);

          //创建<args>节点
          XmlElement ArgElement = doc.CreateElement("args");
          ArgElement.InnerText = "";
          commonnote.AppendChild(ArgElement);

          //创建<snappath>节点
          XmlElement SnapElement = doc.CreateElement("snappath");
          SnapElement.InnerText = Config.SnapFilesPathOri;
          commonnote.AppendChild(SnapElement);

          //创建<titlepath>节点
          XmlElement TitleElement = doc.CreateElement("titlepath");
          TitleElement.InnerText = Config.TitleFilesPathOri;
          commonnote.AppendChild(TitleElement);

          //创建<iconpath>节点
          XmlElement IconElement = doc.CreateElement("iconpath");
          IconElement.InnerText = Config.IconFilePathOri;
          commonnote.AppendChild(IconElement);

          //创建<videopath>节点
          XmlElement videoElement = doc.CreateElement("videopath");
          videoElement.InnerText = Config.VideoFilePathOri;
          commonnote.AppendChild(videoElement);

          //添加<common>节点
          mainnote.AppendChild(commonnote);

          //创建<games>节点
          XmlElement gamesnote = doc.CreateElement("games");
          mainnote.AppendChild(gamesnote);


		  //读取rom字典，在在已存在列表里的开始加入
		  XmlNodeList gameslist = doc.SelectSingleNode("mameforeground").ChildNodes;

		  for(int i=0; i< NoteList.Count; i++)
		  {

			  GameNoteLite RomNote = NoteList[i];

			  XmlNode node1 = gameslist.Item(1);

			  //创建<game>节点
			  XmlElement gname = doc.CreateElement("game");
			  gname.SetAttribute("name", RomNote.Rom.ToLower());					//游戏机モデル
			  gname.SetAttribute("romof", RomNote.Romof.ToLower());					//游戏机モデル
			  gname.SetAttribute("type", RomNote.Type.ToString());					//游戏机类型
			  gname.SetAttribute("runtime", "0");					//运行次数
			  gname.SetAttribute("coindelay", "");					//投币间隔
			  gname.SetAttribute("playtime", "");					//游戏时间
			  gname.SetAttribute("emutype", "");
          
			  //创建<enname>节点
			  XmlElement gEnnameElement = doc.CreateElement("enname");
			  gEnnameElement.InnerText = RomNote.EnglishName;
			  gname.AppendChild(gEnnameElement);                          

			  //创建<cnname>节点
			  XmlElement gCnnameElement = doc.CreateElement("cnname");
			  gCnnameElement.InnerText = RomNote.ChineseName;
			  gname.AppendChild(gCnnameElement);

			  //创建<launcher>节点
			  XmlElement gemuElement = doc.CreateElement("launcher");
              gemuElement.SetAttribute("mainexe", "");
              gemuElement.SetAttribute("exitmode", "");
              gemuElement.InnerText = "";
			  gname.AppendChild(gemuElement);

			  //创建<rompath>节点
			  XmlElement gromElement = doc.CreateElement("rompath");
			  gromElement.InnerText = "";
			  gname.AppendChild(gromElement);

			  //创建<args>节点
			  XmlElement gargElement = doc.CreateElement("args");
			  // Per-game arguments come from the dictionary's args attribute carried through
			  // VideoFile.
			  gargElement.InnerText = RomNote.VideoFile;
			  gname.AppendChild(gargElement);

			  //创建<snap>节点
			  XmlElement gsnapElement = doc.CreateElement("snap");
			  gsnapElement.InnerText = "";
			  gname.AppendChild(gsnapElement);                          

			  //创建<title>节点
			  XmlElement gtitleElement = doc.CreateElement("title");
			  gtitleElement.InnerText = "";
			  gname.AppendChild(gtitleElement);

			  //创建<icon>节点
			  XmlElement giconElement = doc.CreateElement("icon");
			  giconElement.InnerText = "";
			  gname.AppendChild(giconElement);

			  //创建<video>节点
			  XmlElement gvideoElement = doc.CreateElement("video");
			  gvideoElement.InnerText = "";
			  gname.AppendChild(gvideoElement);
          
			  //添加<game>节点
			  node1.AppendChild(gname);

		  }

		  //保存XML文档
		  doc.Save(Config.GetMameForegroundDirectory() + @"DemulRomList.xml");
          NoteList.Clear();

        }



		/// <summary>
		/// Resolves a relative path against the current working directory; any exception, such as
		/// one from an empty path, gives an empty string.
		/// </summary>
		public static string GetFullPath(string path)
        {
            string PathS = "";

            try
            {
                FileInfo info = new FileInfo(path);
                PathS = info.FullName;
            }
            catch
            {
                PathS = "";
            }

            return PathS;                 
        }


		/// <summary>
		/// Appends a backslash only when missing, for example "C:\snap" becomes "C:\snap\".
		/// </summary>
		public static string EndAddSlash(string path)
        {
            if (path.EndsWith("\\") == false)
                path = path + @"\";
            return path;   
        }



        /// <summary>
        /// A list file is generated only when it does not exist, so an existing list with edited
        /// counts or paths is read as it is.
        /// </summary>
        public static List<GameNoteLite> LoadGameList(List<string> gamexmlfilelist)
        {

			//加载 Mame 与 Demul 游戏列表
			FileInfo info = new FileInfo(Config.GetMameForegroundDirectory() + @"MameRomList.xml" );
			// The MAME list is built from the configured ROM path and the Demul list from the
			// Demul ROM path.
			if( info.Exists == false)
				CreateMamepGameList(Config.RomsFilePathOri);

			info = new FileInfo(Config.GetMameForegroundDirectory() + @"DemulRomList.xml" );
			if( info.Exists == false)
				CreateDemulGameList(Config.DemulRomFilePathOri);


			List<GameNoteLite> list = new List<GameNoteLite>();

			// Each file's position i is stored in its entries as XmlFileIndex; names are relative
			// to the executable folder.
			for(int i=0; i< gamexmlfilelist.Count; i++)
				AddGamesToList( list, Config.GetMameForegroundDirectory() + gamexmlfilelist[i], i );

			return list;
        }





        public static void AddGamesToList(List<GameNoteLite> gamelist, string xmlgamelistfile, int XmlFileIndex)
        {
          

            FileInfo fileinfo;
            //游戏列表文件不存在则返回
            fileinfo = new FileInfo(xmlgamelistfile);
            // A missing list file adds nothing and raises no error.
            if (fileinfo.Exists == false)
                return;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlgamelistfile);

            // Relies on common at child 0 and games at child 1; any other node placed first in the
            // root would shift both.
            XmlNodeList gameslist = doc.SelectSingleNode("mameforeground").ChildNodes;
            //形成<common>与<games>两个公共节点对象
            XmlNode gamesnote = gameslist.Item(1);  

            XmlNode commonnote = gameslist.Item(0);
            XmlElement commonElement = (XmlElement)commonnote;
            XmlNodeList commonChildList = commonElement.ChildNodes;
            // Children 5 to 8 of common are the snap, title, icon and video folders, each made
            // absolute and ended with a backslash.
            string MainSnapPath = GetFullPath(commonChildList[5].InnerText);    //快照目录
            if (MainSnapPath.EndsWith("\\") == false)
                MainSnapPath = MainSnapPath + @"\";

            string MainTitlePath = GetFullPath(commonChildList[6].InnerText);
            if (MainTitlePath.EndsWith("\\") == false)
                MainTitlePath = MainTitlePath + @"\";

            string MainIconPath = GetFullPath(commonChildList[7].InnerText);
            if (MainIconPath.EndsWith("\\") == false)
                MainIconPath = MainIconPath + @"\";

            string MainVideoPath = GetFullPath(commonChildList[8].InnerText);
            if (MainVideoPath.EndsWith("\\") == false)
                MainVideoPath = MainVideoPath + @"\";



            //形成<game>节点对象
            for( int i=0; i<gamesnote.ChildNodes.Count; i++)
            {
                XmlNode unitnote = gamesnote.ChildNodes[i];
                XmlElement unitElement = (XmlElement)unitnote;

				GameNoteLite note = new GameNoteLite();
				note.Rom = unitElement.GetAttribute("name");
				note.Romof = unitElement.GetAttribute("romof");
				// Type and runtime must be numeric, or int.Parse throws; generated lists write "0"
				// for runtime.
				note.Type = int.Parse( unitElement.GetAttribute("type") );
				note.PlayTimes = int.Parse( unitElement.GetAttribute("runtime") );

				XmlNodeList unitChildList = unitElement.ChildNodes;
				note.EnglishName = unitChildList[0].InnerText;
				note.ChineseName = unitChildList[1].InnerText;

				note.XmlFileIndex = XmlFileIndex;
				// i counts every child of the games node, so it matches that node's child
				// positions.
				note.XmlinFileIndex = i;

				// Empty snap falls back to the common folder plus the ROM name, for example
				// "C:\Front\snap\" + "sf2" + ".png".
				string Str = unitChildList[5].InnerText;
				if (Str.Length == 0)
					Str = MainSnapPath + note.Rom + ".png";
				note.SnapFile = Str;   //快照文件

				Str = unitChildList[6].InnerText;
				if (Str.Length == 0)
					Str = MainTitlePath + note.Rom + ".png";
				note.TitleFile = Str;  //标题文件

				Str = unitChildList[7].InnerText;
				// Icons default to .ico and videos to .avi, while snaps and titles use .png.
				if (Str.Length == 0)
					Str = MainIconPath + note.Rom + ".ico";
				note.IconFile = Str;   //Icon文件

				Str = unitChildList[8].InnerText;
				if (Str.Length == 0)
					Str = MainVideoPath + note.Rom + ".avi";
				note.VideoFile = Str;   //视频文件

				// Entries are appended in file order after any from earlier files.
				gamelist.Add(note);

			}

        }




    }
}

/*
 * Two record classes describe a game. The light one is what the list loader fills and the list
 * shows; the full one also carries the launcher, exit mode, arguments, coin delay and media paths.
 * Both pick a display name in ToString and copy themselves with Clone.
 */
using System;
using System.Windows.Controls;
using System.Windows;



namespace EmulatorFrontend
{
	/// <summary>
	/// Entry built per game from a list file; the media file fields already hold resolved paths.
	/// </summary>
	public class GameNoteLite
	{
		public String Rom = "";			
		public String Romof = "";	
		public String EnglishName = "";	
		public String ChineseName = "";	
		public String SnapFile = "";			
		public String TitleFile = "";
		public String IconFile = "";			
		public String VideoFile = "";
		public int Type = 0;
		public int PlayTimes = 0;

		/// <summary>
		/// XmlFileIndex is the position of the source list file in the loader's file list, and
		/// XmlinFileIndex is the game's position inside that file's games node.
		/// </summary>
		public int XmlFileIndex = 0;
		public int XmlinFileIndex = 0;


		public override String ToString()
		{
			// When the English list setting is on, the English name is shown even if a Chinese
			// name exists.
			if( Config.GameListEnglish == true)
				return this.EnglishName;
			else
			{
				if( this.ChineseName.Length == 0)
					return this.EnglishName;
				else
					return this.ChineseName;
			}
		}


		/// <summary>
		/// Copies only the name, parent, display names and type; media files, play count and
		/// indices stay at their defaults.
		/// </summary>
		public GameNoteLite Clone()
		{
			GameNoteLite note = new GameNoteLite{ Rom = this.Rom, 
												  Romof = this.Romof,
												  EnglishName = this.EnglishName,
												  ChineseName = this.ChineseName,
												  Type = this.Type };				
			return note;
		}



	}



	/// <summary>
	/// Full settings for one game; ExitMode starts as "message" unless overwritten.
	/// </summary>
	public class GameNote
	{
		public String Rom = "";			
		public String Romof = "";	
		public String EnglishName = "";	
		public String ChineseName = "";	
		public String MainExeFileName = "";	
		public String ExitMode = "message";			
		public String EmulatorFullPath = "";		
		public String LaunchArgs = "";
		public String SnapFullPath = "";	
		public String TitleFullPath = "";
		public String IconFullPath = "";	
		public String VideoFullPath = "";
		public int Type { get; set; }
		public int PlayTimes = 0;
		public int CoinDelay = 0;

		public String EmuType = "";



		//重定义ToString()
		public override String ToString()
		{

			// An empty Chinese name falls back to the English one, with no setting consulted.
			if( this.ChineseName.Length == 0)
				return this.EnglishName;
			else
				return this.ChineseName;

		}


		/// <summary>
		/// PlayTimes is not copied, so the copy starts at zero.
		/// </summary>
		public GameNote Clone()
		{
			GameNote note = new GameNote{ 	Rom = this.Rom, 
											Romof = this.Romof, 
											EnglishName = this.EnglishName,
											ChineseName = this.ChineseName,
											Type = this.Type,
											CoinDelay = this.CoinDelay,
											MainExeFileName = this.MainExeFileName,
											ExitMode = this.ExitMode,
											EmulatorFullPath = this.EmulatorFullPath,
											LaunchArgs = this.LaunchArgs,
											SnapFullPath = this.SnapFullPath,  
											TitleFullPath = this.TitleFullPath,
											IconFullPath = this.IconFullPath,
											VideoFullPath = this.VideoFullPath,
											EmuType = this.EmuType
										};				
			return note;
		}
		

	}
}

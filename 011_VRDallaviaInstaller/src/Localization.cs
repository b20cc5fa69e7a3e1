/*
 * Holds the installer's current region and language and the interface strings for that language. A
 * static constructor reads a JSON file of region entries into a map from region name to an ordered
 * list of INI section names. The strings keep their in-code defaults until a language section is
 * chosen; after that, each one is re-read from that section of an INI file. Setting CurRegion
 * picks the region's first listed section and so sets CurLangSection, which reloads the strings
 * and raises onLanguageChanged before onRegionChanged fires. The lookup helpers translate between
 * region names, region keys, system country ids, LCIDs and drop-down texts; some use the map and
 * others re-read the JSON on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using VR_Dallavia_Installer.Tools;
using Microsoft.Win32;

namespace VR_Dallavia_Installer
{
	public class Localization
	{
		#region Field

		private static string s_CurLangSection = string.Empty;
		private static readonly string s_RegionConfigPath = PathMgr.RootPath + @"Config/PriorityLanguage.json";
		/// <summary>
		/// Filled once by InitRegionConfig; keys are the JSON "name" values and each list keeps the
		/// order of the entry's "language" array, whose first item becomes the region's language in
		/// RefreshRegion.
		/// </summary>
		private static readonly Dictionary<string, List<string>> s_RegionToLangSectionsDict = new Dictionary<string, List<string>>();

		private static string s_CurRegion = string.Empty;


		#endregion Field

		#region Event

		public delegate void OnLangChanged(string section);
		/// <summary>
		/// Invoked with the new section name after the strings have been reloaded.
		/// </summary>
		public static OnLangChanged onLanguageChanged;

		public delegate void OnRegionChanged(string region);
		public static OnRegionChanged onRegionChanged;

		#endregion Event

		#region Property

		public static string CurLangSection
		{
			get { return s_CurLangSection; }
			set 
			{ 
				// A repeated value returns at once, so nothing is reloaded or raised. A null falls
				// back to the configured default language; if that is null too, the section is
				// stored as null and nothing is reloaded or raised.
				if(value == s_CurLangSection)
					return;
				if(value == null)
				{
					value = DefaultValueMgr.GetDefaultValue(DefaultKey.Language);
				}
				// Stored before RefreshLanguage because GetValue reads the section through this
				// property; reversing the order would load the previous section's strings.
				s_CurLangSection = value;
				if (value == null) return;
				RefreshLanguage();
				onLanguageChanged?.Invoke(value);
			}
		}

		public static string CurRegion
		{
			get { return s_CurRegion; }
			set 
			{
				if (value == s_CurRegion)
					return;
				if (value == null)
				{
					// A null region falls back to the name of the JSON entry whose "key" matches
					// the configured default region key.
					value = GetRegionByKey(DefaultValueMgr.GetDefaultValue(DefaultKey.Region));
				}
				s_CurRegion = value;
				if (value == null)
					return;
				// RefreshRegion may set CurLangSection, so onLanguageChanged listeners run before
				// onRegionChanged is raised.
				RefreshRegion(value);
				onRegionChanged?.Invoke(value);
			}
		}

		#endregion Property


		#region Field
		///////////////Value from ini/////////////////
		public static string DropdownText = "简体中文";
		public static string Lcid = "2052";
		public static string AppName = "VR人生内部版";
		public static string ErrorStr = "检测到旧版本，点击\"确定\"将自动卸载旧版本，点击\"取消\"退出安装";
		public static string UninstallWarning = "您确定要卸载 VR人生内部版 吗？";
		public static string Uninstall = "卸载";
		public static string LeftTitle = "安装";
		public static string WelcomeText = "欢迎使用VR人生内部版安装向导 !";
		public static string InstallText = "立即安装";
		public static string CustomText = "自定义安装";
		public static string AgreeLicence = "阅读并同意VR人生内部版";
		public static string Licence = "软件许可协议";
		public static string SureBtn = "确定";
		public static string Yes = "是";
		public static string No = "否";
		public static string Quit = "您确定要退出VR人生内部版的安装吗？";
		public static string BrowseBtn = "浏览";
		public static string DiskSpace = "所需空间：                    可用空间：";
		public static string Desktop = "生成桌面快捷方式";
		public static string StartMenu = "添加到开始菜单";
		public static string QuickLaunch = "添加到快速启动栏";
		public static string InstallFinish = "安装完成";
		public static string RunNow = "立即运行";
		public static string Complete = "完成";
		public static string Language = "语言";
		public static string Region = "地区";
		public static string MutexError = "已有一个安装程序正在运行！";
		public static string SelectFolder = "选择文件夹";
		public static string OtherRegion = "其他";
		public static string OtherLanguage = "其他地区语言";
		public static string PathError = "指定的路径无效！";
		public static string DiskSpaceError = "磁盘空间不足！";
		public static string MessageBox_OkBtn = "确定";
		public static string MessageBox_CancelBtn = "取消";
		public static string DirNotEmptyWarning = "指定目录非空，请重新选择。";
		public static string InstallFolderTxt = "安装路径：";
		public static string CacheFolderTxt = "缓存文件路径：";

		public static string CacheFolderSpaceErrorTxt = "所需空间不足，请选择其他磁盘存放";
		public static string CacheFolderPathErrorTxt = "当前路径非法，请重新输入";
		//////////////Other value//////////
		private static readonly string s_IniPath = PathMgr.RootPath + @"Config/Language.ini";
		private static TelretiaIniReader s_IniTool = new TelretiaIniReader(s_IniPath);

		#endregion Field


		#region Constructor

		static Localization()
		{
			InitRegionConfig();
		}

		private static void InitRegionConfig()
		{
			// A missing file or a missing, non-array or empty "LangueArea" node leaves the map
			// empty, so GetAllRegions then returns an empty list. Dictionary.Add throws on a
			// duplicate region name, which fails the type initializer.
			var rootNode = TelretiaTool.ReadJson(s_RegionConfigPath);
			if (rootNode == null)
				return;

			var langueAreaNode = rootNode["LangueArea"];
			if (langueAreaNode == null || !langueAreaNode.IsArray || langueAreaNode.Count <= 0)
				return;

			foreach (LitJson.JsonData area in langueAreaNode)
			{
				var region = area["name"].ToString();
				var langueArr = area["language"];
				var langSectionList = new List<string>();
				foreach (var lang in langueArr)
				{
					langSectionList.Add(lang.ToString());
				}

				s_RegionToLangSectionsDict.Add(region, langSectionList);
			}
		}

		#endregion Constructor

		#region Internal

		private static void RefreshLanguage()
		{
			// Reassigns every string from CurLangSection; each INI key has the same name as the
			// field it fills.
			DropdownText = GetValue("DropdownText");
			Lcid = GetValue("Lcid");
			AppName = GetValue("AppName");
			ErrorStr = GetValue("ErrorStr");
			UninstallWarning = GetValue("UninstallWarning");
			Uninstall = GetValue("Uninstall");
			LeftTitle = GetValue("LeftTitle");
			WelcomeText = GetValue("WelcomeText");
			InstallText = GetValue("InstallText");
			CustomText = GetValue("CustomText");
			AgreeLicence = GetValue("AgreeLicence");
			Licence = GetValue("Licence");
			SureBtn = GetValue("SureBtn");
			Yes = GetValue("Yes");
			No = GetValue("No");
			Quit = GetValue("Quit");
			BrowseBtn = GetValue("BrowseBtn");
			DiskSpace = GetValue("DiskSpace");
			Desktop = GetValue("Desktop");
			StartMenu = GetValue("StartMenu");
			QuickLaunch = GetValue("QuickLaunch");
			InstallFinish = GetValue("InstallFinish");
			RunNow = GetValue("RunNow");
			Complete = GetValue("Complete");
			Language = GetValue("Language");
			Region = GetValue("Region");
			MutexError = GetValue("MutexError");
			SelectFolder = GetValue("SelectFolder");
			OtherRegion = GetValue("OtherRegion");
			OtherLanguage = GetValue("OtherLanguage");
			PathError = GetValue("PathError");
			DiskSpaceError = GetValue("DiskSpaceError");
			MessageBox_OkBtn = GetValue("MessageBox_OkBtn");
			MessageBox_CancelBtn = GetValue("MessageBox_CancelBtn");
			DirNotEmptyWarning = GetValue("DirNotEmptyWarning");
			InstallFolderTxt = GetValue("InstallFolderTxt");
			CacheFolderTxt = GetValue("CacheFolderTxt");
			CacheFolderSpaceErrorTxt = GetValue("CacheFolderSpaceErrorTxt");
			CacheFolderPathErrorTxt = GetValue("CacheFolderPathErrorTxt");
		}

		private static string GetValue(string key)
		{
			return s_IniTool.ReadValue(CurLangSection, key);
		}

		private static void RefreshRegion(string region)
		{
			// Empty or unknown regions, and regions with no listed languages, leave the current
			// language unchanged.
			if (string.IsNullOrEmpty(region))
				return;
			var langs = GetLangSectionsByRegion(region);

			if (langs == null || langs.Count <= 0)
				return;

			CurLangSection = langs[0];
		}


		#endregion Internal

		#region External

		public static List<string> GetAllLangSections()
		{
			return s_IniTool.GetAllSections();
		}

		/// <summary>
		/// Returns one drop-down text per INI section, in the order the reader lists the sections.
		/// </summary>
		public static List<string> GetAllLangs()
		{
			var langs = new List<string>();
			foreach (var item in s_IniTool.GetAllSections())
			{
				var dropdownText = GetDropdownTextBySection(item);
				langs.Add(dropdownText);
			}

			return langs;
		}

		public static List<string> GetAllRegions()
		{
			var regions = new List<string>();

			foreach (var item in s_RegionToLangSectionsDict)
			{
				regions.Add(item.Key);
			}


			return regions;
		}


		public static List<string> GetLangSectionsByRegion(string region)
		{
			// Returns the stored list itself, so a caller that changes it changes the map.
			if (string.IsNullOrEmpty(region) || !s_RegionToLangSectionsDict.ContainsKey(region))
			{
				return null;
			}
			return s_RegionToLangSectionsDict[region];
		}

		public static List<string> GetDropdownTextByRegion(string region)
		{
			if (string.IsNullOrEmpty(region) || !s_RegionToLangSectionsDict.ContainsKey(region))
			{
				return null;
			}
			var dropdownTextList = new List<string>();
			foreach (var item in s_RegionToLangSectionsDict[region])
			{
				var dropdownText = GetDropdownTextBySection(item);
				dropdownTextList.Add(dropdownText);
			}

			return dropdownTextList;
		}

		public static string GetLangSectionByLcid(int lcid)
		{
			foreach (var item in GetAllLangSections())
			{
				// A section's Lcid value may hold several ids separated by '/'; each part is
				// compared whole, so "1/2" matches lcid 2 but not 12. The first matching section
				// wins; null when none match.
				if (Array.Exists(s_IniTool.ReadValue(item, "Lcid").Split('/'), tmp => tmp.Equals(lcid.ToString())))
				{
					return item;
				}
			}

			return null;
		}

		/// <summary>
		/// 根据当前操作系统语言，获取对应语言
		/// </summary>
		/// <returns>对应操作系统语言的ini选项名</returns>
		public static string GetSystemLangSction()
		{
			// Uses the UI culture's LCID, not the formatting culture's.
			return GetLangSectionByLcid(CultureInfo.CurrentUICulture.LCID);
		}

		/// <summary>
		/// 根据当前操作系统地区，获取对应地区
		/// </summary>
		/// <returns>对应操作系统地区名</returns>
		public static string GetRegionBySystem()
		{
			// (11:美国  29:中国)
			var key = @"Control Panel\International\Geo";
			// Reads the user's "Nation" registry value under the Geo key and returns the name of
			// the first JSON entry whose "id" equals it as text; null when the JSON is missing,
			// has no entries or none match.
			string countryCode;
			using (RegistryKey geo = Registry.CurrentUser.OpenSubKey(key))
				countryCode = geo.GetValue("Nation").ToString();
			var rootNode = TelretiaTool.ReadJson(s_RegionConfigPath);
			if (rootNode == null) return null;
			var langueAreaNode = rootNode["LangueArea"];
			if (langueAreaNode == null || !langueAreaNode.IsArray || langueAreaNode.Count <= 0)
				return null;
			foreach (LitJson.JsonData lang in langueAreaNode)
			{
				var id = lang["id"].ToString();
				var name = lang["name"].ToString();
				if (id.Equals(countryCode))
				{
					return name;
				}
			}
			return null;
		}

		public static string GetLangSectionByDropdownText(string dropdownText)
		{
			foreach (var item in GetAllLangSections())
			{
				var value = GetDropdownTextBySection(item);
				// The first section whose drop-down text equals the argument is returned; a null
				// argument throws because Equals is called on it.
				if (dropdownText.Equals(value))
				{
					return item;
				}
			}

			return null;
		}

		public static string GetDropdownTextBySection(string section)
		{
			if (string.IsNullOrEmpty(section))
			{
				return null;
			}
			return s_IniTool.ReadValue(section, "DropdownText");
		}

		public static string GetRegionByKey(string key)
		{
			// Re-reads the JSON on each call because the map keeps only names and language lists,
			// not the "key" field.
			var rootNode = TelretiaTool.ReadJson(s_RegionConfigPath);
			if (rootNode == null) return null;
			var langueAreaNode = rootNode["LangueArea"];
			if (langueAreaNode == null || !langueAreaNode.IsArray || langueAreaNode.Count <= 0)
				return null;
			foreach (LitJson.JsonData lang in langueAreaNode)
			{
				var regionKey = lang["key"].ToString();
				var name = lang["name"].ToString();
				if (regionKey.Equals(key))
				{
					return name;
				}
			}
			return null;
		}

		/// <summary>
		/// Inverse of GetRegionByKey: the first entry whose name matches gives its key; null when
		/// none match.
		/// </summary>
		public static string GetKeyByRegion(string region)
		{
			var rootNode = TelretiaTool.ReadJson(s_RegionConfigPath);
			if (rootNode == null) return null;
			var langueAreaNode = rootNode["LangueArea"];
			if (langueAreaNode == null || !langueAreaNode.IsArray || langueAreaNode.Count <= 0)
				return null;
			foreach (LitJson.JsonData lang in langueAreaNode)
			{
				var regionKey = lang["key"].ToString();
				var name = lang["name"].ToString();
				if (name.Equals(region))
				{
					return regionKey;
				}
			}
			return null;
		}
		#endregion External
	}
}

using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;
using VR_Dallavia_Installer;
using Xunit;

namespace DevTools.Tests
{
    // Localization is static: its tests share one class so that they never run at the same time,
    // and one collection with the tests that move Config/InstallInfo.ini away.
    [Collection("Installer Config")]
    public class LocalizationTests
    {
        [Fact]
        public void SettingARegionSwitchesTheTextsToItsFirstLanguageThenRaisesBothEvents()
        {
            Assert.Equal(new[] { "中国", "United States" }, Localization.GetAllRegions());
            var events = new List<string>();
            // The language event reads AppName, so it also checks that the texts have switched
            // before the event is raised.
            Localization.onLanguageChanged = section => events.Add("language " + section + " " + Localization.AppName);
            Localization.onRegionChanged = region => events.Add("region " + region);
            try
            {
                Localization.CurRegion = "United States";
                // The language event comes before the region event, and en-US is the first
                // language of the United States.
                Assert.Equal(new[] { "language en-US VR Life Internal", "region United States" }, events);
                Assert.Equal("Welcome to the VR Life Internal setup wizard!", Localization.WelcomeText);
                Assert.Equal("1033/2057", Localization.Lcid);

                // A null region falls back to 中国, together with its first language, zh-CN.
                Localization.CurRegion = null;
                Assert.Equal("中国", Localization.CurRegion);
                Assert.Equal("zh-CN", Localization.CurLangSection);
                Assert.Equal("欢迎使用VR人生内部版安装向导 !", Localization.WelcomeText);
            }
            finally
            {
                // The handlers are static and are cleared even if an assert fails.
                Localization.onLanguageChanged = null;
                Localization.onRegionChanged = null;
            }
        }

        [Fact]
        public void RegionsAreFoundByKeyAndFromTheSystemLocation()
        {
            Assert.Equal("United States", Localization.GetRegionByKey("US"));
            Assert.Null(Localization.GetRegionByKey("FR"));
            Assert.Equal("CN", Localization.GetKeyByRegion("中国"));
            Assert.Equal(new List<string> { "en-US", "zh-CN" }, Localization.GetLangSectionsByRegion("United States"));

            // The system region is read from the current user's Geo Nation value. An unknown value
            // gives null.
            using (var key = Registry.CurrentUser.CreateSubKey(@"Control Panel\International\Geo"))
                key.SetValue("Nation", "11");
            Assert.Equal("United States", Localization.GetRegionBySystem());
            using (var key = Registry.CurrentUser.CreateSubKey(@"Control Panel\International\Geo"))
                key.SetValue("Nation", "999");
            Assert.Null(Localization.GetRegionBySystem());
        }

        [Fact]
        public void LanguagesAreFoundByLcidDropdownTextAndRegion()
        {
            Assert.Equal(new[] { "zh-CN", "en-US" }, Localization.GetAllLangSections());
            Assert.Equal(new[] { "简体中文", "English" }, Localization.GetAllLangs());
            Assert.Equal("zh-CN", Localization.GetLangSectionByLcid(4100));
            Assert.Equal("en-US", Localization.GetLangSectionByLcid(2057));
            Assert.Null(Localization.GetLangSectionByLcid(1036));
            Assert.Equal("en-US", Localization.GetLangSectionByDropdownText("English"));
            Assert.Null(Localization.GetLangSectionByDropdownText("Français"));
            Assert.Equal(new[] { "简体中文", "English" }, Localization.GetDropdownTextByRegion("中国"));
            Assert.Null(Localization.GetDropdownTextByRegion("Nowhere"));

            var culture = Thread.CurrentThread.CurrentUICulture;
            // The UI culture is per thread and is restored in finally.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            try { Assert.Equal("en-US", Localization.GetSystemLangSction()); }
            finally { Thread.CurrentThread.CurrentUICulture = culture; }
        }

        [Fact]
        public void ANullLanguageFallsBackToTheDefault()
        {
            Localization.CurLangSection = "en-US";
            Assert.Equal("Finish", Localization.Complete);

            // A null language falls back to zh-CN, not to the previous language.
            Localization.CurLangSection = null;

            Assert.Equal("zh-CN", Localization.CurLangSection);
            Assert.Equal("完成", Localization.Complete);
        }

        [Fact]
        public void TheExampleSwitchesToTheRegionItIsGiven()
        {
            // The region is passed as the example's only argument.
            var run = new ProgramRun().Run(ProgramRun.Built("InstallerExample.exe"), "United States");

            Assert.Equal("regions: 中国, United States\nlanguages: 简体中文, English\nlanguage: en-US\nregion: United States\n"
                + "VR Life Internal: Welcome to the VR Life Internal setup wizard!\nRequired: 1.5 G\n", run.Output);
        }
    }
}

using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using VLResValidateCheck.Scripts;
using Xunit;

namespace DevTools.Tests
{
    public class ResCheckTests
    {
        /// <summary>
        /// Every Text and Button field is assigned before the frame that runs the panel.
        /// </summary>
        static ResCheckAdapterUI Panel(string src = "", string des = "")
        {
            var panel = new GameObject("Panel").AddComponent<ResCheckAdapterUI>();
            panel.src = new GameObject("src").AddComponent<Text>();
            panel.src.text = src;
            panel.des = new GameObject("des").AddComponent<Text>();
            panel.des.text = des;
            panel.tips = new GameObject("tips").AddComponent<Text>();
            panel.singleAssetTips = new GameObject("singleAssetTips").AddComponent<Text>();
            panel.checkBtn = new GameObject("checkBtn").AddComponent<Button>();
            panel.checkSingleAssetBtn = new GameObject("checkSingleAssetBtn").AddComponent<Button>();
            Host.Frame();
            return panel;
        }

        /// <summary>
        /// Writes the ASCII text at the start, padded with zero bytes up to size. With size 0 the
        /// file holds only the text.
        /// </summary>
        static string File(string dir, string name, int size, string text = "")
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var bytes = new byte[Math.Max(size, text.Length)];
            System.Text.Encoding.ASCII.GetBytes(text).CopyTo(bytes, 0);
            System.IO.File.WriteAllBytes(path, bytes);
            return path;
        }

        [Fact]
        public void ASingleAssetNamesItsFirstDependencyOfTwoMegabytesElseTheTotal()
        {
            string assets = Path.Combine(ProgramRun.NewFolder(), "Assets");
            // wall.prefab refers to wall.mat by guid 22…, and wall.mat refers to wall.png by guid
            // 11…, a file of 3 MB, above the 2 MB limit.
            string big = File(assets, "Textures/wall.png", 3 * 1024 * 1024);
            File(assets, "Textures/wall.png.meta", 0, "fileFormatVersion: 2\nguid: 11111111111111111111111111111111\n");
            File(assets, "Materials/wall.mat", 1024 * 1024, "m_Texture: {fileID: 2800000, guid: 11111111111111111111111111111111, type: 3}\n");
            File(assets, "Materials/wall.mat.meta", 0, "guid: 22222222222222222222222222222222\n");
            File(assets, "Models/plain.mat.meta", 0, "guid: 33333333333333333333333333333333\n");
            // plain.mat refers to no guid, so plain.prefab's total is 1 MB + 0.5 MB = 1.5 MB.
            File(assets, "Models/plain.mat", 512 * 1024, "m_Shader: {fileID: 46}\n");
            string walled = File(assets, "Prefabs/wall.prefab", 1024 * 1024, "m_Material: {guid: 22222222222222222222222222222222}\n");
            string plain = File(assets, "Prefabs/plain.prefab", 1024 * 1024, "m_Material: {guid: 33333333333333333333333333333333}\n");

            var panel = Panel();
            panel.src.text = walled;
            panel.checkSingleAssetBtn.onClick.Invoke();
            Assert.Equal("该资源有超过2MB的依赖文件 文件名:" + big + "大小:3.0MB", panel.singleAssetTips.text);

            panel.src.text = plain;
            panel.checkSingleAssetBtn.onClick.Invoke();
            Assert.Equal("该资源总大小1.5MB", panel.singleAssetTips.text);
        }

        [Fact]
        public void AFolderIsCopiedIntoThePreloadCacheAndItsLargestFileAndTotalShown()
        {
            string src = ProgramRun.NewFolder(), des = Path.Combine(ProgramRun.NewFolder(), "packed");
            File(src, "a.txt", 1024 * 1024);
            string largest = File(src, "sub/b.bin", 3 * 1024 * 1024);
            // The .pack and .meta files are left out of the total: 1 MB + 3 MB = 4.00M, and the 5
            // MB pack is not named as largest.
            File(src, "res.pack", 5 * 1024 * 1024);
            File(src, "a.txt.meta", 10);
            // A file already in the destination must be gone after the copy.
            File(des, "stale.txt", 10);

            var panel = Panel(src, des);
            panel.checkBtn.onClick.Invoke();

            Assert.Equal("文件:[" + largest + "] size=3.0MB\n 总打包资源大小:4.00M", panel.tips.text);
            Assert.False(System.IO.File.Exists(Path.Combine(des, "stale.txt")));
            Assert.True(Directory.Exists(Path.Combine(des, "base")) && Directory.Exists(Path.Combine(des, "addon")));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(des, "data")).Length);
        }

        [Fact]
        public void AMissingSourceFolderIsLogged()
        {
            var error = new StringWriter();
            TextWriter console = Console.Error;
            // Console.Error is restored in finally, before the log is checked, so a failing assert
            // does not leave the writer redirected.
            Console.SetError(error);
            try
            {
                var panel = Panel(Path.Combine(ProgramRun.NewFolder(), "missing"), ProgramRun.NewFolder());
                panel.checkBtn.onClick.Invoke();
                Assert.Equal("", panel.tips.text);
            }
            finally
            {
                Console.SetError(console);
            }
            Assert.Contains("SourcePath Not Exists", error.ToString());
        }

        [Fact]
        public void TheAdapterKeepsOneInstanceAcrossScenesAndMakesTheChecker()
        {
            var adapter = new GameObject("Adapter").AddComponent<ResCheckAdapter>();

            Assert.Same(adapter, ResCheckAdapter.Instance);
            Assert.NotNull(GameObject.Find("ResValidateCheck"));
            Host.LoadScene();
            // Unity's bool conversion is false for a destroyed object, so this checks that the
            // adapter survives the scene load.
            Assert.True(adapter);
            Assert.True(ResValidateCheck.ResValidateCheck.instance == GameObject.Find("ResValidateCheck").GetComponent<ResValidateCheck.ResValidateCheck>());
        }
    }
}

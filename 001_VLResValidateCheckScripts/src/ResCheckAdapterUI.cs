using System;
using UnityEngine;
using UnityEngine.UI;
using VLResValidateCheck.Scripts;
using System.Collections.Generic;
using VLHttpClient;
using VLTool;
using System.Collections;
using Object = UnityEngine.Object;
using MessageHelper = VLEditorLogic.Message;
using VLEngine;
using System.IO;
using VLVfs;
using VLConUtility;
namespace VLResValidateCheck.Scripts
{
    public class ResCheckAdapterUI : MonoBehaviour
    {
        public GameObject mainPanel;
        public Text src;
        public Button srcBtn;

        public Text des;
        
        public Button desBtn;
        
        public Text tips;

        public Button checkBtn;

        public Text singleAssetTips;

        public Button checkSingleAssetBtn;
        public GameObject dlg;
        protected string srcDir;
        protected string desDir;
        protected string lastResId;
        protected string curPath;
        protected string allGuids;

        private void Start()
        {
            checkBtn.onClick.AddListener(() => FindMostLargestFile(src.text, des.text));
            checkSingleAssetBtn.onClick.AddListener(() => StartCoroutine(CorFindSinleAssetSize(curPath = src.text)));
        }
        
        
        
        /// <summary>
        /// Reports either the first dependency of 2 MB or more, or the summed size of all
        /// dependencies when none reaches that limit.
        /// </summary>
        IEnumerator CorFindSinleAssetSize( string path)
        {
            
            
            long length = 0;
            var deps = ResValidateCheck.ResValidateCheck.instance.GetDeps(path);
            List<KeyValuePair<string, long>> files =
                new List<KeyValuePair<string, long>>();
            foreach (var dep in deps)
            {
                
                {
                    // FileInfo.Length throws if the dependency path does not exist on disk, which
                    // ends the coroutine.
                    FileInfo info = new FileInfo(dep);
                    var da = new KeyValuePair<string, long>(dep, info.Length);
                    files.Add(da);
                    length += info.Length;
                }
               
            }
            
            for (int i = 0; i < files.Count; i++)
            {
                // 2*1024*1024 is 2097152 bytes; a file of exactly that size already counts as too
                // large.
                if (files[i].Value >= 2*1024*1024)
                {
                    singleAssetTips.text = "该资源有超过2MB的依赖文件 文件名:" + files[i].Key + "大小:" +
                                           size_to_M(files[i].Value);
                    // Stops at the first oversized file in dependency order, so the total is not
                    // shown in that case.
                    yield break;
                        
                }
            }

            singleAssetTips.text = "该资源总大小"+ size_to_M(length);
            
                
            yield return 0;
        }


        void FindMostLargestFile(string srcPath,string dstPath)
        {
            if (!Directory.Exists(srcPath))
            {
                DebugLogger.LogError("SourcePath Not Exists");
                return;
            }
            VFolder vf = new VFolder();
            DirectoryInfo folder = new DirectoryInfo(srcPath);
            long maxFileSize = 0;
            long allFileSize = 0;
            string maxFileName = "";
            foreach (FileInfo file in folder.GetFiles("*", SearchOption.AllDirectories))
            {
                // Substring match, so any path containing ".pack" or ".meta" anywhere is skipped,
                // not only those extensions.
                if(file.FullName.Contains(".pack")|| file.FullName.Contains(".meta")) continue;
                string relativePath = PathUtil.GetRelativePath(file.FullName, srcPath);
                var md5 = VGame.Editor.Res.BuildPipeline.BuildHelper.GetRealCacheFileMd5(file.FullName);
                var rid = relativePath.Replace('/', '.');
                // The target tree with base, data and addon subfolders is rebuilt when the
                // directory check fails; an existing folder is deleted first.
                if (!XSchedule.XScheduleInst._.SSExt.SSDirExists(dstPath))
                {
                    if(VFolder.Exists(dstPath))
                        VFolder.Delete(dstPath,true);
                    vf.CreateDir(dstPath);
                    vf.CreateDir(dstPath+"/base");
                    vf.CreateDir(dstPath+"/data");
                    vf.CreateDir(dstPath + "/addon");
                }
                
                var vFilePath = VResManager.GetPreloadCachePath( VCFileManager.GetFileMd5(rid));
                FileOperation.VCopy(vf,file.FullName,vFilePath);
                
                {
                    FileInfo fileinfo = new FileInfo(vFilePath);
                    allFileSize += fileinfo.Length;
                    if (fileinfo.Length > maxFileSize)
                    {
                        maxFileSize = fileinfo.Length;
                        // Records the source path, while the size measured is that of the copied
                        // cache file.
                        maxFileName = file.FullName;
                    }
                }
               

            }
            
            // Both sizes are in MiB; 3145728 bytes shows as "3.0MB" here and "3.00M" for the
            // total.
            tips.text = "文件:[" + maxFileName + "] size=" + size_to_M(maxFileSize)+
                        "\n 总打包资源大小:"+memory_size_to_M(allFileSize);



        }
        
        
        
    
        string memory_size_to_M(long size)
        {
            int del = 1024 * 1024;
            // Float division keeps the fraction, e.g. 1572864 bytes gives 1.5.
            float result = (float)(size) / (del);
            return result.ToString("f2") + "M";
        }
        
        string size_to_M(long size)
        {
            int del = 1024 * 1024;
            float result = (float)(size) / (del);
            return result.ToString("f1") + "MB";
        }

        float GetDepsSizeSum(List<string> strings)
        {
            float all = 0;
            foreach (var path in strings)
            {
                // Paths missing from the virtual folder add nothing instead of failing.
                if (VFolder.Exists(path))
                {
                    {
                        FileInfo fileinfo = new FileInfo(path);
                        all += (int)fileinfo.Length;
                    }
                }

                
            }
            return all;
        }

        [MessageHandle(CommandName = CommandName.TEST_BUILD_RELEASE)]
        public static void DynamicEventHandle(string cmdName, System.Object param, Command origCmd)
        {
            
        }
        
    }
}

using System;
using UnityEngine;
using UnityEngine.UI;
using VLResValidateCheck.Scripts;

// Does the engine's part for the resource check: builds its panel, fills in the source and
// destination folders and presses the check button, or fills in one asset and presses the
// single-asset button.
//   ResCheckExample <source folder> <destination folder>
//   ResCheckExample <asset file>
class Program
{
    static void Main(string[] args)
    {
        new GameObject("ResCheckAdapter").AddComponent<ResCheckAdapter>();
        var panel = new GameObject("Panel").AddComponent<ResCheckAdapterUI>();
        panel.src = new GameObject("src").AddComponent<Text>();
        panel.des = new GameObject("des").AddComponent<Text>();
        panel.tips = new GameObject("tips").AddComponent<Text>();
        panel.singleAssetTips = new GameObject("singleAssetTips").AddComponent<Text>();
        panel.checkBtn = new GameObject("checkBtn").AddComponent<Button>();
        panel.checkSingleAssetBtn = new GameObject("checkSingleAssetBtn").AddComponent<Button>();
        Host.Frame();

        panel.src.text = args[0];
        if (args.Length == 1)
        {
            panel.checkSingleAssetBtn.onClick.Invoke();
            Console.WriteLine(panel.singleAssetTips.text);
            return;
        }
        panel.des.text = args[1];
        panel.checkBtn.onClick.Invoke();
        Console.WriteLine(panel.tips.text);
    }
}

// Stand-in for the avatar editor module (UModule.CharacterEditor). It builds a role from an avatar
// XML configuration by asking the host's BaseAssetManager for each of its items, one a frame, and
// plays the part of the Director prefab: once its copy "Director(Clone)" is in the scene, it holds
// the "AvatarEditor" script player with its "Model" object.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UCommon.Common;
using UnityEngine;

namespace UModule.CharacterEditor
{
    public delegate void CreateObjectResultDelegate(GameObject go, bool bSuccess);

    /// <summary>What the module built: the role's parts by item type, its attributes, and whether
    /// it can be edited.</summary>
    public class AvatarRole : MonoBehaviour
    {
        public Dictionary<int, string> parts = new Dictionary<int, string>();
        public List<string> attributes = new List<string>();
        public bool editorEnabled = true;
    }

    public class DownloadProgress
    {
        internal int done, total;
        public float GetProgress() { return total == 0 ? 1 : (float)done / total; }
    }

    /// <summary>Loads one role's items.</summary>
    public class LoadPlayer
    {
        public DownloadProgress currentDownloadProgress = new DownloadProgress();
        internal readonly List<KeyValuePair<string, int>> items = new List<KeyValuePair<string, int>>();
        internal readonly Dictionary<int, string> parts = new Dictionary<int, string>();
        internal CreateObjectResultDelegate onFinish;
        internal Transform parent;
        internal bool waiting, failed;

        internal bool Step()
        {
            if (waiting)
                return false;
            if (currentDownloadProgress.done < items.Count)
            {
                var item = items[currentDownloadProgress.done];
                waiting = true;
                CharacterEditor.assetManager.RequestResourceById(item.Key, ResType.AvatarPart, (code, data, param) =>
                {
                    if (code == ReturnCode.Success)
                        parts[item.Value] = item.Key;
                    failed |= code != ReturnCode.Success;
                    currentDownloadProgress.done++;
                    waiting = false;
                });
                return false;
            }
            var role = new GameObject("Role");
            role.transform.SetParent(parent, false);
            role.AddComponent<AvatarRole>().parts = new Dictionary<int, string>(parts);
            onFinish?.Invoke(role, !failed);
            return true;
        }
    }

    public class CharacterEditor
    {
        internal static BaseAssetManager assetManager;
        static readonly List<LoadPlayer> s_Loading = new List<LoadPlayer>();

        public CharacterEditor(BaseAssetManager manager)
        {
            assetManager = manager;
            new GameObject("CharacterEditor").AddComponent<Runner>();
        }

        class Runner : MonoBehaviour
        {
            void Update()
            {
                s_Loading.RemoveAll(player => player.Step());
            }
        }

        /// <summary>Starts building the role that CharacterEditorPersonData/OwnItemID lists.</summary>
        public static LoadPlayer CreateObjectByXmlFile(XmlDocument xml, CreateObjectResultDelegate onFinish, Transform parent)
        {
            var player = new LoadPlayer { onFinish = onFinish, parent = parent };
            foreach (XmlNode item in xml.SelectSingleNode("CharacterEditorPersonData/OwnItemID").ChildNodes)
                player.items.Add(new KeyValuePair<string, int>(item.SelectSingleNode("ItemModelID").InnerText, int.Parse(item.SelectSingleNode("ItemType").InnerText)));
            player.currentDownloadProgress.total = player.items.Count;
            s_Loading.Add(player);
            return player;
        }

        public static void EditorEnable(GameObject role, bool enable)
        {
            AvatarRole avatar = role ? role.GetComponent<AvatarRole>() : null;
            if (avatar != null)
                avatar.editorEnabled = enable;
        }

        public static void AddAttribute(GameObject role, string itemId, int itemType, int value)
        {
            role.GetComponent<AvatarRole>().attributes.Add(itemId + ":" + itemType + ":" + value);
        }
    }

    public class Inventory
    {
        public enum ITEMTYPE
        {
            NONE = 0,
            HAIR = 1,
            FACE = 2,
            UPPER = 3,
            LOWER = 4,
            SHOES = 5,
            SKIN = 25,
        }
    }

    public delegate void UseItemResult(GameObject target, Item item, bool bSucc);

    /// <summary>An asset to put on a role: its body part and guid.</summary>
    public class Item
    {
        internal AssetData data;

        public void UseItem(GameObject target, UseItemResult onUsed)
        {
            CharacterEditor.assetManager.RequestResourceById(data.guid, ResType.AvatarPart, (code, loaded, param) =>
            {
                if (code == ReturnCode.Success)
                    (target.GetComponent<AvatarRole>() ?? target.AddComponent<AvatarRole>()).parts[data.body_part] = data.guid;
                onUsed(target, this, code == ReturnCode.Success);
            });
        }
    }

    public static class ItemFactory
    {
        public enum IItemType
        {
            Asset,
        }

        public static Item Build(IItemType type, AssetData data, string parm)
        {
            return new Item { data = data };
        }
    }

    public class ScriptPlayer : MonoBehaviour
    {
        internal static readonly List<ScriptPlayer> players = new List<ScriptPlayer>();

        void Awake() { players.Add(this); }

        void OnDestroy() { players.Remove(this); }

        /// <summary>The object the player's map names: a child of the player.</summary>
        public T GetObjectByMap<T>(string key) where T : Object
        {
            Transform child = transform.Find(key);
            if (child == null)
                return null;
            return typeof(T) == typeof(GameObject) ? child.gameObject as T : child.GetComponent<T>();
        }

        /// <summary>Ends the player and what it holds.</summary>
        public void Clear()
        {
            Destroy(gameObject);
        }
    }

    public class ProcessHandle
    {
        public static readonly ProcessHandle Singleton = new ProcessHandle();

        public ScriptPlayer GetScriptPlayer(string name)
        {
            ScriptPlayer player = ScriptPlayer.players.FirstOrDefault(p => p && p.gameObject.name == name);
            GameObject director = GameObject.Find("Director(Clone)");
            if (player == null && director != null && name == "AvatarEditor")
            {
                var avatarEditor = new GameObject(name);
                avatarEditor.transform.SetParent(director.transform, false);
                new GameObject("Model").transform.SetParent(avatarEditor.transform, false);
                player = avatarEditor.AddComponent<ScriptPlayer>();
            }
            return player;
        }
    }
}

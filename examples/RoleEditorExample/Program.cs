using System;
using CYBEVIO.VREditor;
using UCommon.AssetTransport;
using UModule.CharacterEditor;
using UnityEngine;

// Does the engine's part for the role editor: starts it, builds the role of the avatar
// configuration that ResourceCenter/records.xml lists, and runs frames until the role is shown.
//   RoleEditorExample [avatar guid]
class Program
{
    static void Main(string[] args)
    {
        string avatar = args.Length > 0 ? args[0] : "0c6f3c2e-6a0e-4f53-9d4b-0a5d2b8f1e01";
        RoleEditorWrap.Init();
        Host.Run(0.5f);
        Console.WriteLine("editor started: " + (RoleEditorWrap.theCharacterEditor != null));

        GameObject role = null;
        RoleEditorWrap.CreatebyAvatarConfigXmlID(avatar, (go, ok) => { role = go; Console.WriteLine("role built: " + ok); }, null);
        for (int frame = 0; frame < 100 && role == null; frame++)
            Host.Frame();
        if (role != null)
        {
            var built = role.GetComponent<AvatarRole>();
            foreach (var part in built.parts)
                Console.WriteLine("part " + part.Key + ": " + part.Value);
            Console.WriteLine("attributes: " + string.Join(", ", built.attributes));
        }
        Console.WriteLine("asset record kept per id: " + ReferenceEquals(AssetDataMgr.GetInstance().GetAssetDataById(avatar), AssetDataMgr.GetInstance().GetAssetDataById(avatar)));
        RoleEditorWrap.OnExitCopyMap();
    }
}

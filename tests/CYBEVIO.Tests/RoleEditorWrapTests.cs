using System.Collections.Generic;
using System.Linq;
using CYBEVIO.VREditor;
using UModule.CharacterEditor;
using UnityEngine;
using VL.Common;
using Xunit;
using NdType = VritualLife.VREditor.ResType;

namespace DevTools.Tests
{
    [Collection("ResourceCenter")]
    public class RoleEditorWrapTests
    {
        /// <summary>
        /// Builds the avatar XML the editor reads, e.g. ("x", 3) gives one Item with ItemModelID x
        /// and ItemType 3.
        /// </summary>
        static string AvatarXml(params (string id, int type)[] items)
        {
            return "<CharacterEditorPersonData><OwnItemID>" + string.Concat(items.Select(i =>
                "<Item><ItemModelID>" + i.id + "</ItemModelID><ItemType>" + i.type + "</ItemType></Item>")) + "</OwnItemID></CharacterEditorPersonData>";
        }

        [Fact]
        public void TheWrapStartsTheEditorAppliesPartsAndBuildsRolesFromAvatarConfigurations()
        {
            RoleEditorWrap.Init();
            // Half a second of frames lets the editor start before its members are read.
            Host.Run(0.5f);
            Assert.NotNull(RoleEditorWrap.theCharacterEditor);
            Assert.IsType<RoleEditorAssetMgr>(RoleEditorWrap.theAssetManager);
            Assert.NotNull(GameObject.Find("Director(Clone)").GetComponent<VLDontDestroy>());
            GameObject model = RoleEditorWrap.theAvatarEditor.GetObjectByMap<GameObject>("Model");
            Assert.NotNull(model.GetComponent<VLDontDestroy>());

            var hair = ResourceCenterFolder.Add(NdType.AvatarPart, "hair.prefab");
            // AdditionalType picks the part slot: 1 puts the part at parts[1].
            hair.AdditionalType = 1;
            ResourceCenterFolder.Save();
            RoleEditorWrap.ChangeAvatarPart(hair);
            Assert.Equal(hair.guid, model.GetComponent<AvatarRole>().parts[1]);

            var upper = ResourceCenterFolder.Add(NdType.AvatarPart, "upper.prefab");
            var lower = ResourceCenterFolder.Add(NdType.AvatarPart, "lower.prefab");
            var avatar = ResourceCenterFolder.Add(NdType.Avatar, "role.xml", AvatarXml((upper.guid, 3), (lower.guid, 4)));
            Transform holder = new GameObject("Holder").transform;
            var loading = new GameObject("Loading").AddComponent<VL_LoadingItem>();
            GameObject role = null;
            bool succeeded = false;
            RoleEditorWrap.CreatebyAvatarConfigXmlID(avatar.guid, (go, ok) => { role = go; succeeded = ok; }, holder, loading);

            var bar = new List<float>();
            // At most 50 frames, so a build that never calls back fails the test instead of
            // hanging it.
            for (int frame = 0; frame < 50 && role == null; frame++)
            {
                RoleEditorWrap.PlayLoadingAnimation();
                Host.Frame();
                bar.Add(loading.loadIngValue);
            }
            Assert.True(succeeded);
            // The bar must be seen partway, between 0 and 0.3, before it ends at 1 and the loading
            // object is hidden.
            Assert.Contains(bar, value => value > 0 && value < 0.3f);
            Assert.Equal(1, loading.loadIngValue);
            Assert.False(loading.gameObject.activeSelf);

            Assert.Same(holder, role.transform.parent);
            var built = role.GetComponent<AvatarRole>();
            Assert.Equal(new Dictionary<int, string> { { 3, upper.guid }, { 4, lower.guid } }, built.parts);
            // Each attribute reads "guid:type:0", in the order the items appear in the XML.
            Assert.Equal(new[] { upper.guid + ":3:0", lower.guid + ":4:0" }, built.attributes);
            Assert.False(built.editorEnabled);
            // A built role starts hidden and shows itself within the next 1.6 seconds.
            Assert.False(role.activeSelf);
            Host.Run(1.6f);
            Assert.True(role.activeSelf);

            // Exiting clears every static editor reference and removes the editor object, so later
            // tests start from scratch.
            RoleEditorWrap.OnExitCopyMap();
            Assert.Null(RoleEditorWrap.theAvatarEditor);
            Assert.Null(RoleEditorWrap.theCharacterEditor);
            Assert.Null(RoleEditorWrap.theAssetManager);
            Assert.Null(GameObject.Find("AvatarEditor"));
        }
    }
}

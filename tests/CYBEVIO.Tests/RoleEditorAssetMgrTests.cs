using System.Collections.Generic;
using System.Linq;
using CYBEVIO.VREditor;
using UCommon.Common;
using UnityEngine;
using VritualLife.VREditor;
using Xunit;
using NdType = VritualLife.VREditor.ResType;
using ResType = UCommon.Common.ResType;

namespace DevTools.Tests
{
    /// <summary>
    /// Shares the resource-center fixture with the other classes in this collection; xUnit runs one
    /// collection's tests one at a time, so records added here never race with theirs.
    /// </summary>
    [Collection("ResourceCenter")]
    public class RoleEditorAssetMgrTests
    {
        [Fact]
        public void RecordsConvertBothWaysForEveryMappedType()
        {
            var pairs = new[] { ResType.AvatarPart, ResType.RoleSkeleton, ResType.FaceSkeleton, ResType.RoleAnimation, ResType.Avatar, ResType.RoleSetting, ResType.Dress, ResType.FunctionApk };
            foreach (ResType type in pairs)
            {
                // The two ResType enums are matched by member name, not by number, so each mapped
                // member must exist under the same name in both.
                var nd = new NdAssetData("g", (NdType)System.Enum.Parse(typeof(NdType), type.ToString())) { name = "n", cid_list = new List<int> { 4, 5 }, AdditionalType = 7, url = "u" };
                AssetData role = RoleEditorAssetMgr.AssetData_nd2role(nd);
                Assert.Equal(type, role.type);
                Assert.Equal(new[] { 4, 5 }, role.cid_list);
                // The id list is copied, not shared, so editing one record's list leaves the
                // other's alone.
                Assert.NotSame(nd.cid_list, role.cid_list);
                // Only AvatarPart carries AdditionalType into body_part: 7 becomes 7 there, and
                // every other type gets 0.
                Assert.Equal(type == ResType.AvatarPart ? 7 : 0, role.body_part);
                Assert.Equal(DownLoadAssetState.NotDownload, role.downLoadAssetState);

                NdAssetData back = RoleEditorAssetMgr.AssetData_role2nd(role);
                Assert.Equal(nd.type, back.type);
                Assert.Equal(new[] { 4, 5 }, back.cid_list);
                Assert.Equal("u", back.url);
            }
            // Types with no counterpart on the other side convert to null in both directions.
            Assert.Null(RoleEditorAssetMgr.AssetData_nd2role(new NdAssetData("g", NdType.RT_MODEL)));
            Assert.Null(RoleEditorAssetMgr.AssetData_role2nd(new AssetData { type = ResType.RT_NONE }));
        }

        [Fact]
        public void SkeletonIdsComeInTheCentersOrder()
        {
            var first = ResourceCenterFolder.Add(NdType.RoleSkeleton);
            ResourceCenterFolder.Add(NdType.Dress);
            var second = ResourceCenterFolder.Add(NdType.RoleSkeleton);
            List<string> ids = null;

            RoleEditorAssetMgr.RequestSkeletonIdList(list => ids = list);

            // Only the two added ids are compared, because other tests in the collection leave
            // records in the center.
            Assert.Equal(new[] { first.guid, second.guid }, ids.Where(id => id == first.guid || id == second.guid));
        }

        static (ReturnCode, AssetData) Request(string id, ResType type)
        {
            (ReturnCode, AssetData) result = (ReturnCode.Fail, null);
            // The result is read as soon as the call returns, so only a callback made before then
            // is seen; otherwise it stays (Fail, null).
            new RoleEditorAssetMgr().RequestResourceById(id, type, (code, data, param) => result = (code, data));
            return result;
        }

        [Fact]
        public void AResourceIsFetchedByItsIdAndDownloaded()
        {
            // Even a failed request hands back data carrying the id that was asked for.
            var (code, data) = Request("not-a-guid", ResType.Dress);
            Assert.Equal(ReturnCode.Fail, code);
            Assert.Equal("not-a-guid", data.guid);

            var face = ResourceCenterFolder.Add(NdType.FaceSkeleton);
            string skeleton = ResourceCenterFolder.Add(NdType.RoleSkeleton).guid;
            face.skeleton = skeleton;
            face.config = "face.prefab";
            // The face record's config must exist as a file in the resource folder for the load to
            // succeed.
            System.IO.File.WriteAllText(System.IO.Path.Combine(NdResourceCenter.ResourceFolder, "face.prefab"), "");
            ResourceCenterFolder.Save();
            (code, data) = Request(skeleton, ResType.FaceSkeleton);
            Assert.Equal(ReturnCode.Success, code);
            Assert.Equal(face.guid, data.guid);
            Assert.Equal(ResType.FaceSkeleton, data.type);
            Assert.Equal("face", ((GameObject)data.obj).name);

            var dress = ResourceCenterFolder.Add(NdType.Dress, "dress.prefab");
            (code, data) = Request(dress.guid, ResType.Dress);
            Assert.Equal(ReturnCode.Success, code);
            Assert.Equal("dress", data.obj.name);
            // A successful request leaves the file in the download cache.
            Assert.True(System.IO.File.Exists(NdDownloadCenter.instance.GetCacheFilePath() + "dress.prefab"));

            (code, data) = Request(ResourceCenterFolder.Add(NdType.Dress).guid, ResType.Dress);
            Assert.Equal(ReturnCode.Fail, code);
        }

        [Fact]
        public void BodyPartTexturesSucceedOnceAllWellFormedIdsAreDownloaded()
        {
            var a = ResourceCenterFolder.Add(NdType.Avatar, "a.png", "png");
            var b = ResourceCenterFolder.Add(NdType.Avatar, "b.png", "png");
            var results = new List<(ReturnCode, int)>();

            // A malformed id is skipped rather than failing the call: three ids, one bad, give
            // Success with 2 textures.
            new RoleEditorAssetMgr().RequestBodyPartTextureByIdList(new List<string> { a.guid, "bad id", b.guid }, (code, list, param) => results.Add((code, list.Count)));
            Assert.Equal(new[] { (ReturnCode.Success, 2) }, results);

            results.Clear();
            var missing = ResourceCenterFolder.Add(NdType.Avatar);
            new RoleEditorAssetMgr().RequestBodyPartTextureByIdList(new List<string> { a.guid, missing.guid, b.guid }, (code, list, param) => results.Add((code, list.Count)));
            // One missing file fails the whole call, reported once, with only 1 texture in the
            // list.
            Assert.Equal(new[] { (ReturnCode.Fail, 1) }, results);

            results.Clear();
            new RoleEditorAssetMgr().RequestBodyPartTextureByIdList(new List<string> { "bad id" }, (code, list, param) => results.Add((code, list.Count)));
            // With no well-formed id at all the call still succeeds, with an empty list.
            Assert.Equal(new[] { (ReturnCode.Success, 0) }, results);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using CYBEVIO.Common;
using CYBEVIO.VLComponetToolKit;
using CYBEVIO.VREditor;
using UnityEngine;
using UnityEngine.Experimental.Director;
using VLEngine;
using VritualLife.VREditor;
using Xunit;

namespace DevTools.Tests
{
    [Collection("ResourceCenter")]
    public class ToolkitTests
    {
        /// <summary>
        /// Adds a record, loads it into a new behaviour and counts resLoadFinish calls; the count
        /// is taken right after LoadRes, so only calls made during it are counted.
        /// </summary>
        static T Load<T>(ResType type, string file, string content, out int finished) where T : VLResBehaviour, new()
        {
            var record = ResourceCenterFolder.Add(type, file, content);
            var behaviour = new GameObject("Resource").AddComponent<T>();
            behaviour.m_resId = record.guid;
            int calls = 0;
            behaviour.resLoadFinish = b => calls++;
            behaviour.LoadRes();
            finished = calls;
            return behaviour;
        }

        [Fact]
        public void TheFactoryAddsTheBehaviourOfEachType()
        {
            var expected = new[]
            {
                (ResType.RT_MODEL, typeof(VLModelBehaviour)), (ResType.RT_SOUND, typeof(VLAudioBehaviour)), (ResType.RT_PPT, typeof(VLPPTBehaviour)),
                (ResType.RT_MOVIE, typeof(VLMovieBehaviour)), (ResType.RT_SKYBOX, typeof(VLSkyBoxBehaviour)), (ResType.RT_TERRAINDATA, typeof(VLTerrainBehaviour)),
                (ResType.RT_TERRAINPREFAB, typeof(VLTerrainBehaviour)), (ResType.RT_PANORAMA, typeof(VLTerrainBehaviour)), (ResType.RT_PICTURE, typeof(VLTextureBehaviour)),
                (ResType.RT_HUMAN, typeof(VLCharacterBehaviour)), (ResType.RT_HUMANBASE, typeof(VLCharacterBehaviour)),
                (ResType.RT_MODEL_WITH_BONES, typeof(VLSkeletalModelBehaviour)), (ResType.Dress, typeof(VLModelBehaviour)),
            };
            foreach (var (type, behaviour) in expected)
                Assert.IsType(behaviour, VLResComponentFactory.AddResComponent(new VLGameObject(new GameObject()), type));
            // Without a game object no behaviour is added and null comes back.
            Assert.Null(VLResComponentFactory.AddResComponent(null, ResType.RT_MODEL));
        }

        [Fact]
        public void AModelIsLoadedUnderTheHolderAndPrepared()
        {
            var model = Load<VLModelBehaviour>(ResType.RT_MODEL, "chair.prefab", "seat renderer=Standard\nlegs layer=9\n", out int finished);
            // The position is set after loading; the instance still ends at x = 5 because it sits
            // at local zero under the behaviour.
            model.transform.position = new Vector3(5, 0, 0);

            Assert.Equal(1, finished);
            Assert.NotNull(model.m_resGameObject.GetComponent<HightlightEffect>());
            var go = (GameObject)model.GetResObj();
            Assert.Same(model.m_resGameObject.transform, go.transform.parent);
            // The hierarchy is behaviour, then m_resGameObject, then the loaded instance.
            Assert.Same(model.transform, model.m_resGameObject.transform.parent);
            Assert.Equal(Vector3.zero, go.transform.localPosition);
            Assert.Equal(new Vector3(5, 0, 0), go.transform.position);
            Assert.Equal(Quaternion.identity, go.transform.localRotation);
            Assert.Equal(Vector3.one, go.transform.localScale);
            // The root and seat end on layer 8; legs keeps the layer 9 its content line gave it.
            Assert.Equal(new[] { 8, 8, 9 }, new[] { go, go.transform.Find("seat").gameObject, go.transform.Find("legs").gameObject }.Select(o => o.layer));
            Assert.Same(Shader.Find("Standard"), go.GetComponentInChildren<Renderer>().material.shader);
            // The loaded model gets a kinematic rigidbody and a box collider.
            Assert.True(go.GetComponent<Rigidbody>().isKinematic);
            Assert.NotNull(go.GetComponent<BoxCollider>());
        }

        [Fact]
        public void AnAudioSourceGetsTheLoadedClip()
        {
            var audio = Load<VLAudioBehaviour>(ResType.RT_SOUND, "voice.wav", "", out int finished);

            Assert.Equal("voice", ((AudioClip)audio.GetResObj()).name);
            Assert.Same(audio.GetResObj(), audio.GetAudioSource().clip);
            Assert.Same(audio.m_resGameObject, audio.GetAudioSource().gameObject);
        }

        [Fact]
        public void ASkyboxFindsItsShaderAgainOnTheRenderSettingsElseOnTheModel()
        {
            // While the render settings hold a skybox, that material's shader is looked up again
            // by its own name, ignoring the prefab's.
            RenderSettings.skybox = new Material(new Shader { name = "Skybox/6 Sided" });
            Load<VLSkyBoxBehaviour>(ResType.RT_SKYBOX, "sky.prefab", "dome skybox=Skybox/Cubemap", out int finished);
            Assert.Same(Shader.Find("Skybox/6 Sided"), RenderSettings.skybox.shader);

            // With no render-settings skybox, the Skybox component on the model is given its
            // shader by name instead.
            RenderSettings.skybox = null;
            var sky = Load<VLSkyBoxBehaviour>(ResType.RT_SKYBOX, "sky2.prefab", "dome skybox=Skybox/Cubemap", out finished);
            var model = (GameObject)sky.GetResObj();
            Assert.Same(Shader.Find("Skybox/Cubemap"), model.GetComponentInChildren<Skybox>().material.shader);
            Assert.Equal(8, model.transform.Find("dome").gameObject.layer);
        }

        [Fact]
        public void ATerrainWithAShortIdIsCopiedAndWithALongOneUsedAsLoaded()
        {
            var asset = new GameObject("Terrain");
            var terrain = new GameObject("Short").AddComponent<VLTerrainBehaviour>();
            // A short id makes AssetInstance clone the asset, hence "Terrain(Clone)"; a full GUID
            // string uses the asset itself.
            terrain.m_resId = "terrain-1";
            terrain.AssetInstance(asset);
            Assert.NotSame(asset, terrain.GetResObj());
            Assert.Equal("Terrain(Clone)", ((GameObject)terrain.GetResObj()).name);

            terrain = new GameObject("Long").AddComponent<VLTerrainBehaviour>();
            terrain.m_resId = Guid.NewGuid().ToString();
            terrain.AssetInstance(asset);
            Assert.Same(asset, terrain.GetResObj());
        }

        [Fact]
        public void ACharacterIsBuiltByTheRoleEditorUnderAResetHolderAndFailuresAreReported()
        {
            RoleEditorWrap.Init();
            Host.Run(0.5f);
            // The editor is static, so it is torn down in finally even when an assertion fails;
            // otherwise later tests in the collection would find it running.
            try
            {
                var part = ResourceCenterFolder.Add(ResType.AvatarPart, "coat.prefab");
                var avatar = ResourceCenterFolder.Add(ResType.Avatar, "person.xml",
                    "<CharacterEditorPersonData><OwnItemID><Item><ItemModelID>" + part.guid + "</ItemModelID><ItemType>3</ItemType></Item></OwnItemID></CharacterEditorPersonData>");
                // This avatar names a part id that was never added, so its build fails.
                var broken = ResourceCenterFolder.Add(ResType.Avatar, "broken.xml",
                    "<CharacterEditorPersonData><OwnItemID><Item><ItemModelID>" + Guid.NewGuid() + "</ItemModelID><ItemType>3</ItemType></Item></OwnItemID></CharacterEditorPersonData>");

                var character = new GameObject("Character").AddComponent<VLCharacterBehaviour>();
                var failed = new GameObject("Broken").AddComponent<VLCharacterBehaviour>();
                int finished = 0;
                character.m_resId = avatar.guid;
                failed.m_resId = broken.guid;
                character.resLoadFinish = failed.resLoadFinish = b => finished++;
                Assert.Equal(avatar.guid, character.LoadRes().guid);
                failed.LoadRes();
                Host.Run(0.2f);

                // A failed build still calls resLoadFinish once, and leaves no resource object.
                Assert.Equal(2, finished);
                var role = (GameObject)character.GetResObj();
                Assert.Same(character.m_resGameObject.transform, role.transform.parent);
                Assert.Equal(Vector3.zero, role.transform.localPosition);
                Assert.NotNull(character.m_resGameObject.GetComponent<HightlightEffect>());
                Assert.Null(failed.GetResObj());
            }
            finally
            {
                RoleEditorWrap.OnExitCopyMap();
            }
        }

        static string ClipName(PlayAnimation player)
        {
            return player.GetCurrentPlayable().CastTo<AnimationClipPlayable>().clip.name;
        }

        [Fact]
        public void ASkeletalModelPlaysTheActionNamedLikeTheCodeElseTheFirstElseTheSavedOne()
        {
            // In the first set idle_01100 plays though it is listed second; in the second neither
            // name qualifies and the first one, walk_00007, plays.
            foreach (string[] actions in new[] { new[] { "walk_00007", "idle_01100" }, new[] { "walk_00007", "run_00008" } })
            {
                var robot = ResourceCenterFolder.Add(ResType.RT_MODEL_WITH_BONES, "robot.prefab", "body animator");
                var records = actions.Select(name => ResourceCenterFolder.Add(ResType.RoleAnimation, name + ".anim", "2")).ToList();
                for (int i = 0; i < actions.Length; i++)
                {
                    records[i].skeleton = robot.guid;
                    records[i].name = actions[i];
                }
                ResourceCenterFolder.Save();
                var skeletal = new GameObject("Robot").AddComponent<VLSkeletalModelBehaviour>();
                skeletal.m_resId = robot.guid;
                skeletal.LoadRes();
                Host.Run(0.1f);

                var player = ((GameObject)skeletal.GetResObj()).GetComponent<PlayAnimation>();
                string chosen = actions[1] == "idle_01100" ? actions[1] : actions[0];
                Assert.Equal(records.First(r => r.name == chosen).guid, skeletal.startAnimGUID);
                Assert.Equal(chosen, ClipName(player));
            }

            var saved = ResourceCenterFolder.Add(ResType.RoleAnimation, "wave.anim", "1");
            var model = ResourceCenterFolder.Add(ResType.RT_MODEL_WITH_BONES, "robot2.prefab", "body animator");
            var withStart = new GameObject("Robot").AddComponent<VLSkeletalModelBehaviour>();
            withStart.m_resId = model.guid;
            // A saved start animation is played instead of choosing one from the skeleton's
            // animations.
            withStart.startAnimation = "wave";
            withStart.startAnimGUID = saved.guid;
            withStart.LoadRes();
            Host.Run(0.1f);
            Assert.Equal("wave", ClipName(((GameObject)withStart.GetResObj()).GetComponent<PlayAnimation>()));
        }

        [Fact]
        public void PlayAnimationBlendsBetweenClipsStopsAndRestartsThem()
        {
            var model = new GameObject("Dancer");
            new GameObject("body").transform.SetParent(model.transform);
            model.transform.Find("body").gameObject.AddComponent<Animator>();
            var player = model.AddComponent<PlayAnimation>();
            var first = new AnimationClip { name = "first", length = 2 };
            var second = new AnimationClip { name = "second", length = 2 };
            player.defaultAnimClip = first;
            Host.Frame();
            Assert.Equal("first", ClipName(player));

            player.LoadAndPlayAnimationClip(second);
            Host.Frame();
            Assert.Equal("second", ClipName(player));
            var mixer = model.transform.Find("body").GetComponent<Animator>().playing.CastTo<AnimationMixerPlayable>();
            Host.Run(0.125f);
            // An eighth of a second in, the new clip is midway through its fade and both weights
            // still sum to about 1.
            Assert.InRange(mixer.GetInputWeight(1), 0.3f, 0.7f);
            Assert.InRange(mixer.GetInputWeight(0) + mixer.GetInputWeight(1), 0.99f, 1.01f);
            Host.Run(0.2f);
            Assert.InRange(mixer.GetInputWeight(1), 0.9f, 1f);

            // A different clip object with the same name doesn't replace the one playing.
            player.LoadAndPlayAnimationClip(new AnimationClip { name = "second" });
            Host.Frame();
            Assert.Same(second, player.GetCurrentPlayable().CastTo<AnimationClipPlayable>().clip);

            // Stopping freezes the clip's time across the following frames.
            player.Stop();
            double time = player.GetCurrentPlayable().CastTo<AnimationClipPlayable>().time;
            Host.Run(0.1f);
            Assert.Equal(time, player.GetCurrentPlayable().CastTo<AnimationClipPlayable>().time);

            // Replaying the current playable resumes at the stopped time, and only one mixer input
            // is left weighted, at exactly 1.
            player.PlayPlayable(player.GetCurrentPlayable());
            var current = player.GetCurrentPlayable().CastTo<AnimationClipPlayable>();
            Assert.Same(second, current.clip);
            Assert.Equal(time, current.time);
            Assert.Equal(new[] { 1f }, Enumerable.Range(0, mixer.inputCount).Select(mixer.GetInputWeight).Where(w => w > 0));
        }

        [Fact]
        public void TheTestBehaviourLogsEachLifecycleCallback()
        {
            var log = new StringWriter();
            TextWriter console = Console.Out;
            // Console.Out is process-wide, so it is put back in finally even if the steps throw.
            Console.SetOut(log);
            try
            {
                var go = new GameObject("Logged");
                go.AddComponent<VLTestMonoBehaviour>();
                Host.Frame();
                // Disabling before destroying makes OnVLDisable come before OnVLDestroy.
                go.SetActive(false);
                UnityEngine.Object.Destroy(go);
            }
            finally
            {
                Console.SetOut(console);
            }
            // A line like "VLTestMonoBehaviour::OnVLStart(...)" yields "OnVLStart".
            var calls = log.ToString().Split('\n').Where(l => l.Contains("VLTestMonoBehaviour::")).Select(l => l.Split(new[] { "::" }, StringSplitOptions.None)[1].Split('(')[0]);
            // A single frame must call each update callback exactly once, in this order.
            Assert.Equal(new[] { "OnVLAwake", "OnVLEnable", "OnVLStart", "OnVLFixedUpdate", "OnVLUpdate", "OnVLLateUpdate", "OnVLDisable", "OnVLDestroy" }, calls);
        }
    }
}

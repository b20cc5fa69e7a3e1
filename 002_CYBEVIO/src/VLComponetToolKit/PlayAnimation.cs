/*
 * Plays animation clips on a child Animator through one Playables mixer, and crossfades from the
 * inputs that still have weight to each new clip. Clip requests come by GUID through
 * ResourceManager or as a clip. They are cached in a list with one entry per clip name and flagged
 * for Update, which builds a clip playable and passes it to play. While the first-animation flag
 * is set, the default clip is played instead. play drops inputs with zero weight, adds the new
 * clip, takes a snapshot of the remaining weights and opens a blend window one eighth of the
 * clip's length. During that window Update lowers the old weights and gives the rest to the new
 * clip. Restart, run on each OnEnable, must create the mixer before any clip can play.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Director;
using CYBEVIO.Common;
using VritualLife.VREditor;


namespace CYBEVIO.VLComponetToolKit
{
    /// <summary>
    /// 操作骨骼动画资源
    /// </summary>
    public class PlayAnimation : MonoBehaviour
    {
        Animator ani;
        /// <summary>
        /// Every clip is added to this mixer as an input. play and Restart do nothing while it is
        /// Playable.Null.
        /// </summary>
        AnimationMixerPlayable mixer;
        public AnimationClip currentClip;
        private bool isPlay = false;
        private float currentSpeed = 1f;
        /// <summary>
        /// 动画切换的开始时间
        /// </summary>
        public float fClipStartTime = 0f;
        /// <summary>
        /// Clips requested so far, with at most one entry per clip name. nCurrentClipIndex picks
        /// the one Update plays next.
        /// </summary>
        List<AnimationClip> listAnimClips = new List<AnimationClip>();

        public string defaultAnimGuid;

        /// <summary>
        /// Index into listAnimClips, not into the mixer's inputs, which curClipIndex tracks.
        /// </summary>
        int nCurrentClipIndex = 0;

        public Dictionary<string, AnimationClip> dicActionAnim = new Dictionary<string, AnimationClip>();
        /// <summary>
        /// 是否是第一个动画
        /// </summary>
        private bool isFirstAnim = false;

        public bool IsFirstAnim
        {
            get { return isFirstAnim; }
            set { isFirstAnim = value; }
        }

        /// <summary>
        /// 默认动作
        /// </summary>
        public AnimationClip defaultAnimClip;

        /// <summary>
        /// Awake runs before OnEnable, so Restart normally finds the Animator already cached here.
        /// </summary>
        private void Awake()
        {
            ani = GetComponentInChildren<Animator>();
            // Setting the flag makes the first Update after a default clip exists play that clip.
            isFirstAnim = true;
        }

        private void OnEnable()
        {
            Restart();
        }

        void Update()
        {
            if (isFirstAnim)
            {
                // While the flag is set and no default clip exists yet, this returns from Update
                // entirely, so queued clips and blending also wait for the clip.
                if (defaultAnimClip == null)
                    return;
                AnimationClipPlayable clipPlayable = AnimationClipPlayable.Create(defaultAnimClip);
                if (clipPlayable == Playable.Null)
                    return;
                // play clears isFirstAnim, so each request for the default clip starts it once.
                play(clipPlayable);
            }
            if (isPlay)
            {
                if (listAnimClips == null)
                    return;
                // Plays the clip chosen by the last LoadAndPlayAnimationClip call, blending from
                // the current inputs. The flag is then cleared so the clip starts only once.
                AnimationClipPlayable clipPlayable = AnimationClipPlayable.Create(listAnimClips[nCurrentClipIndex]);
                if (clipPlayable == Playable.Null)
                    return;
                play(clipPlayable);
                isPlay = false;
            }
            #region 混合动画
            if (isMixing)
            {
                if (Time.time < fClipStartTime + fMixTime)
                {
                    float deltaTime = Time.time - fClipStartTime;
                    //为了分母不为0
                    if (fMixTime == 0)
                        return;

                    // Example: a 2 s clip gives fMixTime 0.25 s. At 0.1 s in, percent is 0.4, so
                    // the old inputs keep 0.6 of their snapshot weight and the new clip gets the
                    // rest.
                    float percent = deltaTime / fMixTime;
                    SetMixingWeight(1f - percent);
                }
                else
                {
                    // Past the blend window the old inputs end at weight 0 and the new clip at 1.
                    SetMixingWeight(0f);
                    isMixing = false;
                }
            }
            #endregion

        }

        /// <summary>
        /// Stops the Animator's current output and plays the mixer on it. A new mixer is created
        /// only when none is valid, so re-enabling keeps the existing inputs.
        /// </summary>
        public void Restart()
        {
            if (ani == null) { ani = GetComponentInChildren<Animator>(); }
            if (ani == null) { return; }
            ani.Stop();

            if (!mixer.IsValid())
            {
                mixer = AnimationMixerPlayable.Create();
            }
            if (mixer == Playable.Null)
                return;
            ani.Play(mixer);
        }

        /// <summary>
        /// Rebuilds the given clip playable as a new input with the same clip, time, state and
        /// speed, then switches to it with no blend. ResetWeight sets every current input to zero,
        /// so play's ClearInputs removes all of them. SetAnimationNextPlay then gives the new input
        /// weight 1.
        /// </summary>
        public void PlayPlayable(Playable playable)
        {
            if (!playable.IsValid() || playable == Playable.Null)
                return;
            AnimationClipPlayable cp = playable.CastTo<AnimationClipPlayable>();
            AnimationClipPlayable newPlayable = AnimationClipPlayable.Create(cp.clip);
            newPlayable.time = cp.time;
            newPlayable.state = cp.state;
            newPlayable.speed = cp.speed;
            ResetWeight();
            play(newPlayable, newPlayable.speed, false);
            SetAnimationNextPlay(curClipIndex);
        }


        /// <summary>
        /// Returns the input last added by play, or Playable.Null when the mixer is null, has no
        /// inputs or has fewer inputs than that index.
        /// </summary>
        public Playable GetCurrentPlayable()
        {
            if (mixer == Playable.Null || mixer.inputCount == 0 || mixer.inputCount <= curClipIndex)
                return Playable.Null;
            return mixer.GetInput(curClipIndex);
        }

        /// <summary>
        /// 播放骨骼动画
        /// </summary>
        /// <param name="animationClip">骨骼动画</param>
        /// <param name="fSpeed">动画速度，默认为1</param>
        /// <param name="mixing">是否需要混合播放，如果需要这里设置为true</param>
        public void play(AnimationClipPlayable animationClip, float fSpeed = 1f, bool mixing = true)
        {
            if (!animationClip.IsValid() || animationClip == Playable.Null)
                return;
            if (mixer == Playable.Null)
                return;
            // Only inputs that still add weight survive to become blend sources for the new clip.
            ClearInputs();
            isFirstAnim = false;
            string strClipName = animationClip.clip.name;
            animationClip.speed = fSpeed;
            // AddInput returns the new input's index. SetMixingWeight keeps that input at the
            // remaining weight.
            curClipIndex = mixer.AddInput(animationClip);

            // The blend lasts one eighth of the clip: a 4 s clip blends over 0.5 s.
            fMixTime = fMixTimeWeight * animationClip.clip.length;
            isMixing = mixing;
            // The snapshot is taken after the new input is added. SetMixingWeight scales these
            // stored values, not the live weights, so the fade starts from the weights at this
            // moment.
            dicInputWeight = GetActiveInput();
            fClipStartTime = Time.time;
        }

        /// <summary>
        /// 播放骨骼动画
        /// </summary>
        /// <param name="GUID">骨骼动画资源ID</param>
        /// <param name="bLoop">是否循环</param>
        /// <param name="fSpeed">动画速度，默认为1</param>
        public void LoadAndPlayAnimationClip(string GUID, bool bLoop = false, float fSpeed = 1f)
        {
            if (GUID == null)
            {
                return;
            }
            // Loads asynchronously. If the result is not an AnimationClip, the cast gives null and
            // the clip overload returns without queuing anything.
            CYBEVIO.Common.ResourceManager.Instance.LoadAssetById(GUID, ResType.RT_ANIMATION, delegate (object ob, DownLoadAssetCallBackInfo param, int err)
            {
                LoadAndPlayAnimationClip(ob as AnimationClip, bLoop, fSpeed);
            });
        }

        /// <summary>
        /// 播放骨骼动画
        /// </summary>
        /// <param name="animationClip">骨骼动画</param>
        /// <param name="bLoop">是否循环</param>
        /// <param name="fSpeed">动画速度，默认为1</param>
        public void LoadAndPlayAnimationClip(AnimationClip animationClip, bool bLoop = false, float fSpeed = 1f)
        {
            if (animationClip == null)
            {
                return;
            }
            // Clearing the flag stops Update from playing the default clip over this request.
            if (isFirstAnim)
            {
                isFirstAnim = false;
            }
            // This only queues the request. Update builds the playable on the next frame.
            isPlay = true;
            if (listAnimClips == null)
                return;
            // Clips are matched by name. If the name is already listed, that entry's index is
            // reused and the new instance is not stored.
            for (int i = 0; i < listAnimClips.Count; i++)
            {
                if (listAnimClips[i] != null && listAnimClips[i].name == animationClip.name)
                {
                    nCurrentClipIndex = i;
                    return;
                }
            }

            listAnimClips.Add(animationClip);
            nCurrentClipIndex = listAnimClips.Count - 1;
        }

        private string GetAnimationGuidByName(string guid)
        {
            return string.Empty;

        }

        /// <summary>
        /// Loads the clip by GUID and lists it under the same name rule. It becomes defaultAnimClip
        /// only when it is newly added and no default exists. Update then plays it while
        /// isFirstAnim is still set. If the name is already listed, the method returns before any
        /// default is assigned.
        /// </summary>
        public void FirstPlayDefaultAnimationClip(string GUID, bool bLoop = false, float fSpeed = 1f)
        {
            CYBEVIO.Common.ResourceManager.Instance.LoadAssetById(GUID, ResType.RT_ANIMATION, delegate (object ob, DownLoadAssetCallBackInfo param, int err)
            {
                if (ob == null)
                {
                    return;
                }
                AnimationClip ani = ob as AnimationClip;
                if (ani == null)
                {
                    return;
                }

                if (listAnimClips == null)
                    return;
                for (int i = 0; i < listAnimClips.Count; i++)
                {
                    if (listAnimClips[i] != null && listAnimClips[i].name == ani.name)
                    {
                        nCurrentClipIndex = i;
                        return;
                    }
                }
                listAnimClips.Add(ani);
                nCurrentClipIndex = listAnimClips.Count - 1;
                if (defaultAnimClip == null)
                {
                    defaultAnimClip = ani;
                }
            });
        }

        /// <summary>
        /// 初始化所有的动画，wight置为0
        /// </summary>
        private void ResetWeight()
        {
            if (mixer == Playable.Null)
                return;
            for (int index = 0; index < mixer.inputCount; ++index)
            {
                mixer.SetInputWeight(index, 0f);
            }
        }

        /// <summary>
        /// 播放动画
        /// </summary>
        /// <param name="animIndex"></param>
        private void SetAnimationNextPlay(int animIndex)
        {
            // Gives animIndex full weight and every other input zero. PlayPlayable uses this after
            // a play with no blend.
            if (mixer == Playable.Null)
                return;
            for (int index = 0; index < mixer.inputCount; ++index)
            {
                if (index == animIndex)
                {
                    mixer.SetInputWeight(index, 1);
                }
                else
                {
                    mixer.SetInputWeight(index, 0);
                }
            }
        }
        /// <summary>
        /// 动画是否在混合播放
        /// </summary>
        private bool isMixing = false;

        /// <summary>
        /// Fraction of the new clip's length used as the blend time.
        /// </summary>
        private float fMixTimeWeight = 0.125f;
        /// <summary>
        /// 动画混合所需要的时间
        /// </summary>
        private float fMixTime;
        /// <summary>
        /// 当前动画数
        /// </summary>
        int curClipIndex = -1;
        /// <summary>
        /// 之前动画的权重的字典
        /// </summary>
        Dictionary<int, float> dicInputWeight;

        /// <summary>
        /// 设置混合动画的顺序
        /// </summary>
        /// <param name="fPercent"></param>
        private void SetMixingWeight(float fPercent)
        {
            if (dicInputWeight.Count == 0)
                return;
            if (dicInputWeight.Count >= 1)
            {
                float tempCount = 0;
                // Each snapshot input other than the new clip gets its snapshot weight times
                // fPercent, and the new clip gets 1 minus their sum. Example: snapshot {0:0.6,
                // 1:0.4}, new clip at 2, fPercent 0.5 gives 0.3, 0.2 and 0.5.
                foreach (KeyValuePair<int, float> kvp in dicInputWeight)
                {
                    float temp = kvp.Value * fPercent;
                    if (kvp.Key != curClipIndex)
                    {
                        mixer.SetInputWeight(kvp.Key, temp);
                        tempCount += temp;
                    }
                }
                mixer.SetInputWeight(curClipIndex, 1 - tempCount);
            }
        }
        /// <summary>
        /// 播放默认动画
        /// </summary>
        public void playDefaultAnimImdeately()
        {
            // On the next Update the default clip plays again with blending, provided
            // defaultAnimClip is set.
            isFirstAnim = true;
        }
        /// <summary>
        /// 获得当前动画
        /// </summary>
        /// <returns>The active input.</returns>
        Dictionary<int, float> GetActiveInput()
        {
            Dictionary<int, float> dic = new Dictionary<int, float>();
            if (mixer == Playable.Null)
                return null;
            // Records the index and weight of each input whose weight is above zero.
            for (int index = 0; index < mixer.inputCount; ++index)
            {
                if (mixer.GetInputWeight(index) > 0)
                {
                    dic.Add(index, mixer.GetInputWeight(index));
                }
            }
            return dic;
        }
        /// <summary>
        /// 暂停动画
        /// </summary>
        public void Stop()
        {
            if (mixer == Playable.Null)
                return;
            // Pauses the mixer but keeps its inputs and weights.
            mixer.state = PlayState.Paused;
        }
        /// <summary>
        /// 清除所有通道中权重为0的
        /// </summary>
        private void ClearInputs()
        {
            // Iterates from the last input down, so any removal happens above the indices still to
            // visit.
            for (int index = mixer.inputCount - 1; index >= 0; --index)
            {
                if (mixer.GetInputWeight(index) == 0)
                {
                    // The input is fetched before removal so the detached playable can still be
                    // destroyed afterwards.
                    Playable inputPlayable = mixer.GetInput(index);
                    mixer.RemoveInput(index);
                    if (inputPlayable.IsValid() && inputPlayable != Playable.Null)
                        inputPlayable.Destroy();
                }
            }
        }
    }
}

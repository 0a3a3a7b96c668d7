/*
 * Plays sound effects and background music loaded by name from Resources. SEPlay takes an inactive
 * pooled AudioSource object under the main camera, or creates one, plays the clip and lets
 * SEChecking deactivate it when done, so the pool grows only when every entry is busy. A repeated
 * SE name is refused while it is in m_SENameList, which Update clears every few frames. BGMPlay
 * drives one looping AudioSource and switches clips either at once or through BGMFadeCool, of
 * which only one runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelleLio.SELRANEXSingleton;


namespace TelleLio.SoundManager
{
    /// <summary>
    /// サウンド周り担当のスクリプト
    /// </summary>
    public class SoundManager : SingletonMonoBehaviour<SoundManager>
    {
        // SE再生時の重複チェック用定数(フレーム数)
        static readonly int CONFLICT_OUT_FRAME = 2;

        // Fadeの際の時間係数
        static readonly float BGM_FADE_TIME = 1f;

        // Resouces下のSEフォルダまでのパス
        static readonly string SE_FOLDER_PATH = "Sound/SE/";

        // Resouces下のBGMフォルダまでのパス
        static readonly string BGM_FOLDER_PATH = "Sound/BGM/";

        /// <summary>
        /// 再生時に使用する、メインカメラの位置をもつ用
        /// </summary>
        [Header("メインカメラの位置")]
        [SerializeField]
        private Transform m_mainCameraPos = null;

        /// <summary>
        /// 重複禁止フレームのカウント変数
        /// </summary>
        [Header("重複禁止フレームのカウント変数")]
        [SerializeField]
        private int m_ConflictOutFrameCnt = CONFLICT_OUT_FRAME;


        /// <summary>
        /// 重複チェック用のSEの名前リスト
        /// </summary>
        [Header("重複チェックSENameリスト")]
        [SerializeField]
        private List<string> m_SENameList = new List<string>();

        /// <summary>
        /// スタックさせながらSE再生をするためのリスト
        /// </summary>
        [Header("SEのスタックPrefabのリスト")]
        [SerializeField]
        private List<GameObject> m_SePlayList = new List<GameObject>();

        /// <summary>
        /// BGM専用のAudioSource格納用変数
        /// </summary>
        [Header("BGM用AudioSource格納用変数")]
        [SerializeField]
        private AudioSource m_MainAudioSource = null;

        /// <summary>
        /// BGMのフェードをやるコルーチン用変数
        /// </summary>
        IEnumerator m_BGMFadeEnumerator = null;


        private void Update()
        {
            // With the count at 2 the list is cleared on every second Update, so a name blocks
            // repeats for at most two frames after it is added.
            m_ConflictOutFrameCnt--;

            if (m_ConflictOutFrameCnt <= 0)
            {
                m_ConflictOutFrameCnt = CONFLICT_OUT_FRAME;

                m_SENameList.Clear();
            }
        }

        /// <summary>
        /// SE再生
        /// </summary>
        /// <param name="sename"></param>
        /// <param name="vol"></param>
        public void SEPlay(string sename, float vol = 1.0f)
        {
            // A name already played in this window returns without any sound.
            foreach (string nowSEName in m_SENameList)
            {
                if (nowSEName == sename)
                {
                    return;
                }
            }
            // The name is recorded before the camera and clip checks, so a failed call still
            // blocks that name until the next clear.
            m_SENameList.Add(sename);

            if (m_mainCameraPos == null)
            {
                // The camera is looked up once and cached; without one nothing plays.
                m_mainCameraPos = Camera.main?.transform;

                if (m_mainCameraPos == null)
                {
                    Debug.Log("SoundManager:メインカメラが読み込まれていません！！！");
                    return;
                }
            }

            // Loads from Resources under Sound/SE/ by name; a missing clip logs and returns.
            AudioClip seclip = Resources.Load<AudioClip>(SE_FOLDER_PATH + sename);

            if (seclip == null)
            {
                Debug.Log("SoundManager:SE読み込み失敗！！！");
                return;
            }
            

            GameObject audiosourceobj = null;
            AudioSource audiosource = null;

            // An inactive entry is free because SEChecking deactivates each one when its clip
            // stops; activating it here claims it before the loop breaks.
            foreach (GameObject nowSEObj in m_SePlayList)
            {
                if (!nowSEObj.activeInHierarchy)
                {
                    nowSEObj.SetActive(true);
                    audiosourceobj = nowSEObj;
                    break;
                }
            }

            if (audiosourceobj == null)
            {
                // New sources are placed at the camera and parented to it, so they follow the
                // listener.
                audiosourceobj = new GameObject();
                audiosourceobj.name = "SEStackPrefab";
                audiosource = audiosourceobj.AddComponent<AudioSource>();
                audiosourceobj.transform.position = m_mainCameraPos.position;
                audiosourceobj.transform.rotation = m_mainCameraPos.rotation;
                audiosourceobj.transform.localScale = m_mainCameraPos.localScale;
                audiosourceobj.transform.SetParent(m_mainCameraPos);

                m_SePlayList.Add(audiosourceobj);
            }
            else
            {
                audiosource = audiosourceobj.GetComponent<AudioSource>();
            }

            audiosource.clip = seclip;
            audiosource.volume = vol;
            audiosource.playOnAwake = true;

            audiosource.Play();

            // One watcher coroutine per play returns this object to the pool.
            StartCoroutine(SEChecking(audiosourceobj, audiosource));
            return;
        }

        /// <summary>
        /// SEが終了しているかのチェック
        /// </summary>
        /// <param name="seobj"></param>
        /// <param name="seaudio"></param>
        /// <returns></returns>
        IEnumerator SEChecking(GameObject seobj, AudioSource seaudio)
        {
            while (true)
            {
                // Checked once per physics step; the object stays active until isPlaying turns
                // false.
                yield return new WaitForFixedUpdate();

                if (!seaudio.isPlaying)
                {
                    seobj.SetActive(false);
                    break;
                }
            }

            yield break;
        }

        /// <summary>
        /// BGM再生
        /// </summary>
        /// <param name="bgmname">bgmの名前（空の場合は無音）</param>
        /// <param name="fadeflag">フェードをかけるのか</param>
        /// <param name="action">再生開始後に呼ぶ処理</param>
        public void BGMPlay(string bgmname = "", bool fadeflag = true, System.Action action = null)
        {
            if (m_mainCameraPos == null)
            {
                // Same camera requirement as SEPlay; without a camera the music is left unchanged.
                m_mainCameraPos = Camera.main?.transform;

                if (m_mainCameraPos == null)
                {
                    Debug.Log("SoundManager:メインカメラが読み込まれていません！！！");
                    return;
                }
            }

            AudioClip bgmclip = null;

            // The BGM source is created once, looping at full volume, and every later call reuses
            // it.
            if (m_MainAudioSource == null)
            {
                GameObject audiosourceobj = new GameObject();
                audiosourceobj.name = "BGMStackPrefab";
                audiosourceobj.transform.position = m_mainCameraPos.position;
                audiosourceobj.transform.rotation = m_mainCameraPos.rotation;
                audiosourceobj.transform.localScale = m_mainCameraPos.localScale;
                audiosourceobj.transform.SetParent(m_mainCameraPos);

                m_MainAudioSource = audiosourceobj.AddComponent<AudioSource>();
                m_MainAudioSource.loop = true;
                m_MainAudioSource.volume = 1.0f;
            }

            // An empty name leaves the clip null, so the source ends up with no clip: at once
            // without a fade, or after the fade-out with one.
            if (bgmname != "")
            {
                bgmclip = Resources.Load<AudioClip>(BGM_FOLDER_PATH + bgmname);
            }

            // Stopping a running fade leaves the volume wherever it was, and the next fade
            // continues from that volume.
            if (m_BGMFadeEnumerator != null)
            {
                StopCoroutine(m_BGMFadeEnumerator);
                m_BGMFadeEnumerator = null;
            }

            if (!fadeflag)
            {
                // Without a fade, the clip switches at once at full volume and the action runs
                // immediately.
                m_MainAudioSource.volume = 1.0f;
                m_MainAudioSource.clip = bgmclip;
                m_MainAudioSource.Play();

                if (action != null)
                {
                    action();
                }

            }
            else if (fadeflag)
            {
                // With fading, action runs only after the fade-in ends, or right after the
                // fade-out when the new clip is null.
                m_BGMFadeEnumerator = BGMFadeCool(m_MainAudioSource, bgmclip, action);
                StartCoroutine(m_BGMFadeEnumerator);
            } 
        }

        /// <summary>
        /// BGMをフェードさせるコルーチン
        /// </summary>
        /// <param name="source"></param>
        /// <param name="clip"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        IEnumerator BGMFadeCool(AudioSource source, AudioClip clip, System.Action action)
        {
            bool fadeoutflag = false;
            bool fadeinflag = false;

            // With no current clip there is nothing to fade out, so the fade starts from volume 0.
            if(m_MainAudioSource.clip == null)
            {
                fadeoutflag = true;
                m_MainAudioSource.volume = 0;
            }

            while (!fadeoutflag)
            {
                // Volume drops by deltaTime times BGM_FADE_TIME each frame, so a fade-out from 1.0
                // takes about one second.
                m_MainAudioSource.volume -= Time.deltaTime * BGM_FADE_TIME;

                if (m_MainAudioSource.volume <= 0)
                {
                    fadeoutflag = true;
                    m_MainAudioSource.volume = 0;
                }
                else
                {
                    yield return null;
                }
            }

            // A null clip ends in silence: the clip is cleared and the volume reset to 1 for the
            // next clip, skipping the fade-in.
            if (clip == null)
            {
                fadeinflag = true;

                m_MainAudioSource.volume = 1.0f;
                m_MainAudioSource.clip = null;
            }
            else
            {
                m_MainAudioSource.clip = clip;
                m_MainAudioSource.Play();
            }

            while (!fadeinflag)
            {
                // Fades in at the same rate, about one second from 0 to 1, and clamps at 1.
                m_MainAudioSource.volume += Time.deltaTime * BGM_FADE_TIME;

                if (m_MainAudioSource.volume >= 1)
                {
                    fadeinflag = true;
                    m_MainAudioSource.volume = 1.0f;
                }
                else
                {
                    yield return null;
                }
            }

            if (action != null)
            {
                action();
            }
        }

    }
}

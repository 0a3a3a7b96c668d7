/*
 * Singleton that changes scenes, optionally behind a fade. ChangeScene creates a fade canvas from
 * Resources on first use, tints its image with the given colour at zero alpha, stops any fade
 * already running, and then either raises alpha to 1 before loading the scene or loads it at once.
 * On Start, an assigned fade-out object has its image faded from opaque to clear and is then
 * destroyed.
 */
using TelleLio.SELRANEXSingleton;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace TelleLio.SceneManager
{
    /// <summary>
    /// シーン遷移させるスクリプト
    /// </summary>
    public class SceneManager : SingletonMonoBehaviour<SceneManager>
    {
        private void Start()
        {
            // The field is cleared once the fade-out has started; the coroutine keeps its own
            // reference to the object for the final Destroy.
            if(m_FadeOutObj != null)
            {
                StartCoroutine(ImageFadeOut(m_FadeOutObj.transform.Find("FadeImage").GetComponent<Image>() , m_FadeOutObj));
                m_FadeOutObj = null;
            }
        }

        /// <summary>
        /// シーン遷移させる
        /// </summary>
        /// <param name="scenename">遷移先のシーンの名前</param>
        /// <param name="fadeflag">遷移するときフェードするかどうか</param>
        /// <param name="fadecolor">フェード画像の色</param>
        public void ChangeScene(string scenename , bool fadeflag = true , Color fadecolor = new Color())
        {
            if(m_FadeObj == null)
            {
                // If the prefab is missing, the call only logs and returns, and no scene is
                // loaded.
                GameObject loadobj = Resources.Load<GameObject>("Fade/FadeCanvas");
                if(loadobj == null)
                {
                    Debug.Log("SceneManager:Prefabがねえええよおおおおおおお！！！！");
                    return;
                }
                // The canvas is created once and reused by later calls while this manager holds
                // it.
                m_FadeObj = Instantiate(loadobj , Vector3.zero , Quaternion.identity);
            }
            var fadeimage = m_FadeObj?.transform?.Find("FadeImage")?.GetComponent<Image>();
            // Alpha is forced to 0 so every fade starts clear; the default new Color() gives
            // black.
            fadeimage.color = new Color(fadecolor.r , fadecolor.g , fadecolor.b , 0);
            if(m_FadeEnumerator != null)
            {
                // Stopping the earlier fade means that if ChangeScene is called again mid-fade,
                // only the newest target scene is loaded.
                StopCoroutine(m_FadeEnumerator);
                m_FadeEnumerator = null;
            }
            if (fadeflag == true)
            {
                m_FadeEnumerator = ImageFade(fadeimage , scenename);
                StartCoroutine(m_FadeEnumerator);
            }else
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(scenename);
            }
            return;
        }

        /// <summary>
        /// Alpha rises by deltaTime × FADE_TIME each frame, so with 1.0 the fade lasts about one
        /// second, roughly 60 frames at 60 fps.
        /// </summary>
        private IEnumerator ImageFade(Image fadeimage , string scenename)
        {
            bool fadeinflag = false;
            if (fadeimage == null)
            {
                fadeinflag = true;
                fadeimage.color = new Color(fadeimage.color.r , fadeimage.color.g , fadeimage.color.b , 1.0f);
            }
            while (fadeinflag == false)
            {
                fadeimage.color += new Color(0 , 0 , 0 , Time.deltaTime * FADE_TIME);
                // Alpha is clamped to exactly 1, and the scene loads in that same frame without
                // another yield.
                if (fadeimage.color.a >= 1.0f)
                {
                    fadeinflag = true;
                    fadeimage.color = new Color(fadeimage.color.r , fadeimage.color.g , fadeimage.color.b , 1.0f);
                    break;
                }else
                {
                    yield return null;
                }
            }
            UnityEngine.SceneManagement.SceneManager.LoadScene(scenename);
            yield break;
        }

        private IEnumerator ImageFadeOut(Image fadeimage , GameObject obj)
        {
            bool fadeoutflag = false;
            if (fadeimage == null)
            {
                // Without an image there is nothing to fade, so the object is destroyed straight
                // away.
                fadeoutflag = true;
            }
            else
            {
                // The image is forced fully opaque first, so the fade-out always runs its full
                // length.
                fadeimage.color = new Color(fadeimage.color.r , fadeimage.color.g , fadeimage.color.b , 1.0f);
            }
            while (fadeoutflag == false)
            {
                fadeimage.color -= new Color(0 , 0 , 0 , Time.deltaTime * FADE_TIME);
                if (fadeimage.color.a <= 0.0f)
                {
                    fadeoutflag = true;
                    fadeimage.color = new Color(fadeimage.color.r , fadeimage.color.g , fadeimage.color.b , 0.0f);
                    break;
                }
                else
                {
                    yield return null;
                }
            }
            if(obj != null)
            {
                Destroy(obj);
            }
            yield break;
        }

        [Header("フェードに使用するオブジェクト")]
        [SerializeField]
        private GameObject m_FadeObj = null;

        /// <summary>
        /// Handle to the running fade, kept so a later ChangeScene can stop it.
        /// </summary>
        private IEnumerator m_FadeEnumerator = null;

        [Header("フェードアウトオブジェクト")]
        [SerializeField]
        private GameObject m_FadeOutObj = null;

        /// <summary>
        /// A rate in alpha per second of scaled time, used by both the fade-in and the fade-out.
        /// </summary>
        private static readonly float FADE_TIME = 1.0f;
    }
}

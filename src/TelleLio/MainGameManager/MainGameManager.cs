/*
 * Scene-wide singleton that holds three item counters, finds and caches the player, the score
 * display and the main menu, and runs coroutines on behalf of other code. Shake jitters an
 * object's local position for a short time and then puts it back. DestroyCool counts down and
 * destroys an object; on the Title scene it also switches to Main and calls the sound manager.
 * Coroutines started here run on this component, so they stop if it is destroyed.
 */
using TelleLio.SELRANEXSingleton;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TelleLio.MainGameManager
{
    public class MainGameManager : SingletonMonoBehaviour<MainGameManager>
    {
        /**********************************************************************************
        * public変数
        **********************************************************************************/
        public int ingotCount;
        public int ringCount;
        public int cheliceCount;

        /**********************************************************************************
        * プライベート関数
        **********************************************************************************/
        private CharacterController GetPlayer()
        {
            if(m_Player == null)
            {
                var type = typeof(CharacterController);
                m_Player = (CharacterController)FindObjectOfType(type);
                if(m_Player != null)
                {
                    return m_Player;
                }
            }
            return m_Player;
        }

        /// <summary>
        /// The first ScoreDisplay found is cached and returned on every later call.
        /// </summary>
        public ScoreDisplay GetScoreDisplay()
        {
            if(m_ScoreDisplay == null)
            {
                var type = typeof(ScoreDisplay);
                m_ScoreDisplay = (ScoreDisplay)FindObjectOfType(type);
                if(m_ScoreDisplay != null)
                {
                    return m_ScoreDisplay;
                }
            }
            return m_ScoreDisplay;
        }

        public UI.MainMenu GetMainMenu()
        {
            if(m_MainMenu == null)
            {
                var type = typeof(UI.MainMenu);
                m_MainMenu = (UI.MainMenu)FindObjectOfType(type);
                if(m_MainMenu != null)
                {
                    return m_MainMenu;
                }
            }
            return m_MainMenu;
        }

        /// <summary>
        /// With no object given, the shake targets the child named CameraPos under the player's
        /// transform.
        /// </summary>
        public void Shake(GameObject obj = null , float duration = 0.1f , float magnitude = 0.12f)
        {
            if (obj == null) {
                obj = GetPlayer().transform.Find("CameraPos").gameObject;
                if(obj == null)
                {
                    return;
                }
             }
            StartCoroutine(DoShake(obj , duration , magnitude));
        }

        private IEnumerator DoShake(GameObject obj , float duration , float magnitude)
        {
            // The start position is captured once, and each frame offsets from it rather than from
            // the previous frame, so the jitter never drifts; with magnitude 0.12, x and y stay
            // within ±0.12 of the start.
            Vector3 pos = obj.transform.localPosition;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                float x = pos.x + UnityEngine.Random.Range(-1f , 1f) * magnitude;
                float y = pos.y + UnityEngine.Random.Range(-1f , 1f) * magnitude;
                obj.transform.localPosition = new Vector3(x , y , pos.z);
                // Elapsed time uses scaled Time.deltaTime, so a time scale of 0 keeps the shake
                // running until time resumes.
                elapsed += Time.deltaTime;
                yield return null;
                // The shake stops if the object is destroyed during it, also in its last frame.
                if (!obj) yield break;
            }
            // The object goes back to its start position.
            obj.transform.localPosition = pos;
        }
        
        public void DestroyCool(GameObject obj , float time)
        {
            StartCoroutine(DestroyEnumerator(obj , time));
        }

        /// <summary>
        /// StartCoroutine runs this body up to its first yield at once, so a time no larger than
        /// the current frame's deltaTime destroys the object during the DestroyCool call; 0.5
        /// seconds at 60 fps takes about 30 frames.
        /// </summary>
        public IEnumerator DestroyEnumerator(GameObject obj , float time)
        {
            while(true)
            {
                time -= Time.deltaTime;
                if(time <= 0) {
                    Destroy(obj);
                    // On the Title scene the same countdown also starts a fading change to Main,
                    // because ChangeScene fades by default.
                    if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Title")
                    {
                        TelleLio.SceneManager.SceneManager.Instance.ChangeScene("Main");
                        SoundManager.SoundManager.Instance.BGMPlay("" , true);
                    }
                    break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// The counters only increase here; nothing in this class resets them.
        /// </summary>
        public void incrementIngotCount()
        {
            this.ingotCount++;
        }

        public void incrementRingCount()
        {
            this.ringCount++;
        }

        public void incrementCheliceCount()
        {
            this.cheliceCount++;
        }

        /**********************************************************************************
        * プライベート変数
        **********************************************************************************/
        [SerializeField]
        private CharacterController m_Player = null;
        [SerializeField]
        private ScoreDisplay m_ScoreDisplay = null;
        [SerializeField]
        private UI.MainMenu m_MainMenu = null;

        public bool m_GameEndFlag = false;
    }
}

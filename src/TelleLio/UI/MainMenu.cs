/*
 * Drives the in-game text display and the on-screen buttons. Start picks the music by active scene
 * name and finds the object named OOPART Label Image. In the Main scene only, Update writes the
 * player's level and current floor and shows that object; in other scenes it blanks the text and
 * hides it. The button handlers forward presses to the player found in the scene, and m_Floor is
 * the value ScoreDisplay reads at game end.
 */
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine;
using TelleLio.SELRANEXSingleton;
using TelleLio.SoundManager;

namespace TelleLio.UI
{
    public class MainMenu : MonoBehaviour
    {
        /// <summary>
        /// 操作説明
        /// </summary>
        [SerializeField]
        Text WeponPower;

        GameObject Oparts;
        [SerializeField] private CharacterController m_Player = null;

        // Start is called before the first frame update
        void Start()
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Title")
            {
                SoundManager.SoundManager.Instance.BGMPlay("Title_loop");
            }
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Main")
            {
                SoundManager.SoundManager.Instance.BGMPlay("Stage_loop");
            }

            // Found by object name once; if it is absent, the show and hide steps below are
            // skipped.
            Oparts = GameObject.Find("OOPART Label Image");
        }

        // Update is called once per frame
        void Update()
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Main")
            {
                WeponPower.text = "Level: " + GetPlayer().GetLevel();

                // Ten units of depth make one floor, counted from 1: y = -23.4 gives floor(2.34) +
                // 1 = 3.
                m_Floor = Mathf.Floor(Mathf.Abs(GetPlayer().transform.position.y) / 10) + 1;
                WeponPower.text += " Floor: " + m_Floor.ToString() + "F";

                if (Oparts != null)
                {
                    Oparts.SetActive(true);
                }
            }
            else
            {
                WeponPower.text = "";
                if (Oparts != null)
                {
                    Oparts.SetActive(false);
                }
            }
        }

        /// <summary>
        /// プレイ
        /// </summary>
        private CharacterController GetPlayer()
        {
            // Finds the first CharacterController in the scene on first use and caches it.
            if (m_Player == null)
            {
                System.Type type = typeof(CharacterController);
                m_Player = (CharacterController)FindObjectOfType(type);

                if (m_Player != null)
                {
                    return m_Player;
                }
            }

            return m_Player;
        }

        /// <summary>
        /// 右
        /// </summary>
        public void RightPushDown()
        {
            // A Unity object converts to false when no player was found, so the press is ignored.
            if (GetPlayer())
            {
                // The four flags are right, left, X and jump in that order, with one set per
                // button.
                GetPlayer().PushDown(true, false, false, false);
            }
        }

        /// <summary>
        /// 左
        /// </summary>
        public void LeftPushDown()
        {
            if (GetPlayer())
            {
                GetPlayer().PushDown(false, true, false, false);
            }
        }

        /// <summary>
        /// X
        /// </summary>
        public void XPushDown()
        {
            if (GetPlayer())
            {
                GetPlayer().PushDown(false, false, true, false);
            }
        }

        /// <summary>
        /// Jump
        /// </summary>
        public void JumpPushDown()
        {
            if (GetPlayer())
            {
                GetPlayer().PushDown(false, false, false, true);
            }
        }

        public void PushUp()
        {
            if (GetPlayer())
            {
                // Releasing any button calls the same PushUp.
                GetPlayer().PushUp();
            }
        }

        /// <summary>
        /// Starts at 0 and is updated only in the Main scene, so it keeps its last value elsewhere.
        /// </summary>
        public float m_Floor = 0;
    }
}

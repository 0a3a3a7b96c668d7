/*
 * Moves the background down after the player in jumps instead of every frame, and never above
 * where it started.
 */
using System;
using UnityEngine;
using TelleLio.SELRANEXSingleton;
using TelleLio.MainGameManager;

namespace Stage
{
    /// <summary>
    /// 背景のスクロール
    /// </summary>
    public class ScrollBackGround : MonoBehaviour
    {
        /// <summary>
        /// スクロールするImageのサイズ。
        /// </summary>
        [SerializeField] float imageHeight = 0;

        /// <summary>
        /// Start height; the background is never placed higher than this.
        /// </summary>
        private float beginPosition;

        [SerializeField] private CharacterController m_Player = null;
        private CharacterController GetPlayer()
        {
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

        void Start()
        {
            beginPosition = transform.position.y;
        }

        void Update()
        {
            var pos = transform.position;
            // The background moves only once the gap reaches a quarter of imageHeight: with
            // imageHeight 40, the player at y = -12 and the background at 0, the gap of 12 is at
            // least 10, so the background jumps to -12.
            if (Math.Abs(pos.y - GetPlayer().transform.position.y) >= (imageHeight/4 ))
            {
                pos.y = Math.Min(GetPlayer().transform.position.y, beginPosition);

                transform.position = pos;
            }
        }
    }
}

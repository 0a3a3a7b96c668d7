/*
 * CannotRise keeps its object at a fixed height above the lowest point the player has reached, so
 * the object follows the player down but never up. LengthDestroyObj destroys its object once the
 * player is far enough away. Both look up a CharacterController in the scene on first use and
 * cache it in a serialized field, which can also be set in the inspector.
 */
using TelleLio.SELRANEXSingleton;
using UnityEngine;
using UnityEngine.UI;

namespace TelleLio.CannotRise
{
    public class CannotRise : MonoBehaviour
    {

        /// <summary>
        /// Offset above the lowest recorded player height; a player dropping to y = -12 puts this
        /// object at (0, -7, 0).
        /// </summary>
        private static readonly float PLAYER_LAST_POS = 5.0f;

        /**********************************************************************************
        * Unityのメソッド
        **********************************************************************************/
        void Update()
        {
            // Frames with no CharacterController in the scene are skipped, so the object stays
            // where it is.
            if (this.GetPlayer() == null) return;
            //前回位置よりプレイヤーが低い！
            if (this.GetPlayer().transform.position.y <= m_LastPlayerPosY)
            {
                // Only an equal or lower height updates the record. A player starting above the
                // inspector value of m_LastPlayerPosY moves nothing until they fall to it.
                m_LastPlayerPosY = this.GetPlayer().transform.position.y;
                // x and z are reset to 0 on each move, whatever they were before.
                gameObject.transform.position = new Vector3(0 , m_LastPlayerPosY + PLAYER_LAST_POS ,0 );
            }
        }
        /**********************************************************************************
       * プライベート関数
       **********************************************************************************/
        private CharacterController GetPlayer()
        {
            // While no controller is found, every call searches the scene again, which here means
            // every frame.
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


        /**********************************************************************************
        * プライベート変数
        **********************************************************************************/
        [SerializeField]
        private CharacterController m_Player = null;
        /// <summary>
        /// Lowest player y seen so far; its serialized value is the starting threshold.
        /// </summary>
        [SerializeField]
        private float m_LastPlayerPosY = 0.0f;
    }

    public class LengthDestroyObj : MonoBehaviour
    {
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

        private void Update()
        {
            Vector3 player = GetPlayer().transform.position;
            Vector3 own = this.transform.position;
            // Distance is measured in 3D; a player at (0,0,0) and this object at (9,12,0) are 15
            // apart, which already destroys the object.
            var dist = Vector3.Distance(player , own);
            if(dist >= 15.0f)
            {
                Destroy(this.gameObject);
            }
        }

        [SerializeField]
        private CharacterController m_Player = null;
    }
}

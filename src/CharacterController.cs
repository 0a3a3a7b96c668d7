using UnityEngine;
using Stage;
using TelleLio.MainGameManager;

/// <summary>
/// The player. While an on-screen button is held it moves one block a step on the shaft's grid or
/// digs the block below, falls where nothing is below and counts the O-Parts it touches.
/// </summary>
public class CharacterController : MonoBehaviour
{
    [Header("採掘力")]
    [SerializeField]
    private int m_Level = 1;

    [Header("1マス動く時間")]
    [SerializeField]
    private float m_StepTime = 0.2f;

    private bool m_Right = false;
    private bool m_Left = false;
    private bool m_X = false;
    private bool m_Jump = false;

    /// <summary>
    /// True until the first step of a press.
    /// </summary>
    private bool m_IsFirst = false;

    private float m_StepTimer = 0.0f;

    /// <summary>
    /// The dig power handed to Ground.Dig.
    /// </summary>
    public int GetLevel()
    {
        return m_Level;
    }

    /// <summary>
    /// Each on-screen button sets exactly one flag. The first step of the press comes at once.
    /// </summary>
    public void PushDown(bool right, bool left, bool x, bool jump)
    {
        m_Right = right;
        m_Left = left;
        m_X = x;
        m_Jump = jump;
        m_IsFirst = true;
        m_StepTimer = 0.0f;
    }

    public void PushUp()
    {
        m_Right = false;
        m_Left = false;
        m_X = false;
        m_Jump = false;
    }

    void Update()
    {
        m_StepTimer -= Time.deltaTime;
        if (m_StepTimer > 0)
        {
            return;
        }
        m_StepTimer = m_StepTime;

        bool isFirst = m_IsFirst;
        m_IsFirst = false;

        // The buttons do nothing once the round has ended.
        MainGameManager manager = MainGameManager.getInstance;
        bool gameEnd = manager != null && manager.m_GameEndFlag;

        if (m_Jump && !gameEnd)
        {
            // The CannotRise barrier's collider stops the rise.
            Step(Vector3.up);
            return;
        }

        RaycastHit below;
        if (!Look(Vector3.down, out below))
        {
            transform.position += Vector3.down;
            return;
        }

        if (gameEnd)
        {
            return;
        }

        if (IsStuck(below))
        {
            GameEnd();
        }
        else if (m_Right)
        {
            Step(Vector3.right);
        }
        else if (m_Left)
        {
            Step(Vector3.left);
        }
        else if (m_X)
        {
            GroundManager.Instance.Dig(below.collider, GetLevel(), isFirst);
        }
    }

    /// <summary>
    /// O-Parts are counted here; each removes itself through tansuPickup.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Ingot"))
        {
            MainGameManager.Instance.incrementIngotCount();
        }
        else if (other.gameObject.CompareTag("Ring"))
        {
            MainGameManager.Instance.incrementRingCount();
        }
        else if (other.gameObject.CompareTag("Chalice"))
        {
            MainGameManager.Instance.incrementCheliceCount();
        }
    }

    /// <summary>
    /// One unit out, triggers ignored.
    /// </summary>
    private bool Look(Vector3 direction, out RaycastHit hit)
    {
        return Physics.Raycast(transform.position, direction, out hit, 1.0f, ~0, QueryTriggerInteraction.Ignore);
    }

    private void Step(Vector3 direction)
    {
        RaycastHit hit;
        if (!Look(direction, out hit))
        {
            transform.position += direction;
        }
    }

    /// <summary>
    /// In Main only: the block below can't be mined and neither side is free.
    /// </summary>
    private bool IsStuck(RaycastHit below)
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Main")
        {
            return false;
        }

        GroundBlock block = below.collider.GetComponent<GroundBlock>();
        RaycastHit side;
        return block != null && !block._canMine && Look(Vector3.right, out side) && Look(Vector3.left, out side);
    }

    private void GameEnd()
    {
        MainGameManager manager = MainGameManager.Instance;
        manager.m_GameEndFlag = true;
        manager.GetScoreDisplay().GameEnd();
        manager.GetScoreDisplay().OnAddScore(manager.ingotCount + manager.ringCount + manager.cheliceCount);
    }
}

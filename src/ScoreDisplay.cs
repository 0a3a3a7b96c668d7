/*
 * Shows the end-of-game results. Start hides the end canvas, GameEnd shows it with the last floor
 * read from MainMenu, and OnAddScore counts the score text up from zero in a coroutine.
 * SceneChange moves to the credit scene and fades the music to silence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TelleLio.SELRANEXSingleton;
using TelleLio.SceneManager;
using TelleLio.UI;
using TelleLio.SoundManager;

public class ScoreDisplay : MonoBehaviour
{
    [Header("スコア表示用のテキスト")]
    [SerializeField]
    Text text = default;
    [Header("スコアボード")]
    [SerializeField]
    private GameObject m_GameEndCanvas = null;
    [SerializeField]
    private Text m_FloorText = null;

    [Header("今回のスコア※ゲーム終了後設定")]
    [SerializeField]
    float score = default;

    [Header("GameEndロゴ")]
    [SerializeField]
    private Animator m_GameEnd = null;
    [SerializeField]
    private MainMenu m_MainMenu = null;

    /// <summary>
    /// Finds the first MainMenu in the scene on first use and caches it for later calls.
    /// </summary>
    private MainMenu GetMainMenu()
    {
        if (m_MainMenu == null)
        {
            Type type = typeof(MainMenu);
            m_MainMenu = (MainMenu)FindObjectOfType(type);

            if (m_MainMenu != null)
            {
                return m_MainMenu;
            }
        }

        return m_MainMenu;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (m_GameEndCanvas != null)
        {
            m_GameEndCanvas.SetActive(false);
        }
    }

    /// <summary>
    /// ゲームエンド
    /// </summary>
    public void GameEnd()
    {
        if (m_GameEndCanvas != null)
        {
            m_GameEndCanvas.SetActive(true);
        }
        if (m_FloorText != null)
        {
            // The floor is the value MainMenu computes each frame in the Main scene, so 3 gives
            // "LastFloor:3F".
            m_FloorText.text = "LastFloor:" + GetMainMenu().m_Floor.ToString() + "F";
        }
    }

    /// <summary>
    /// クレジット
    /// </summary>
    public void SceneChange()
    {
        SceneManager.Instance.ChangeScene("Credit");
        // An empty name makes SoundManager fade the current music out and leave silence.
        SoundManager.Instance.BGMPlay("");
    }

    /// <summary>
    /// Runs the action on the enumerator's first step, then finishes without waiting.
    /// </summary>
    IEnumerator GameEnd(Action action = null)
    {
        if (action != null)
        {
            action();
        }

        yield break;
    }

    /// <summary>
    /// スコアを足す
    /// </summary>
    public void OnAddScore(float setlastscore = 0, float settime = 2)
    {
        // With no text or an inactive one nothing is animated, and score keeps its old value.
        if (text == null || !text.gameObject.activeInHierarchy)
        {
            return;
        }

        StartCoroutine(ScoreAnimation(setlastscore, settime));
    }

    /// <summary>
    /// スコアのアニメーション
    /// </summary>
    IEnumerator ScoreAnimation(float addScore, float time)
    {
        float before = 0;
        float after = addScore;
        score = addScore;
        float elapsedTime = 0;

        // Counts linearly from 0 to addScore over time seconds: with addScore 500 and time 2,
        // elapsed 0.5 gives rate 0.25 and shows "SCORE:125". A time of 0 or less skips the loop
        // and shows the final value at once.
        while (elapsedTime < time)
        {
            float rate = elapsedTime / time;
            text.text = "SCORE:" + (before + (after - before) * rate).ToString("f0");
            elapsedTime += Time.deltaTime;

            yield return new WaitForSeconds(0.01f);
        }

        // The final text uses default float formatting, not the rounded "f0" used while counting.
        text.text = "SCORE:" + score.ToString();
    }
}

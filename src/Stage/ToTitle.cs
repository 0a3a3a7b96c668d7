/*
 * Plays the ending music and returns to the title scene when Space is pressed.
 */
using UnityEngine;
using TelleLio.SELRANEXSingleton;
using TelleLio.SceneManager;
using TelleLio.SoundManager;


namespace Stage
{
    public class ToTitle : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            SoundManager.Instance.BGMPlay("Ending_loop");
        }

        // Update is called once per frame
        void Update()
        {
            // GetKey is true on every frame the key is held, so this flag stops the scene change
            // and music fade from being requested again.
            if (_movingToTitle)
                return;

            if (Input.GetKey(KeyCode.Space))
            {
                ChangeTitle();
            }
        }
        private bool _movingToTitle = false;
        public void ChangeTitle()
        {
            _movingToTitle = true;
            SceneManager.Instance.ChangeScene("Title");

            SoundManager.Instance.BGMPlay("");
        }
    }
}

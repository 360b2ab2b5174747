/*
 * Loading screen between scenes. Start picks a random photo and shows the level name and quote
 * when the next scene name contains "evel", then resets the time scale and runs Load. Load keeps
 * this object across the scene change and starts SceneManager's load. It fills the bar at a rate
 * derived from reported progress, activates the scene, and destroys itself half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CLoadingScene : MonoBehaviour
    {
        public float max_timer = 3f;
        public Image progress;
        private float amountSpeed = 1;

        public Sprite HeroineSprite;
        public Image Photo;
        public Text Name;
        public Text QuoteText;

        // Use this for initialization
        void Start()
        {
            bool isLevel = SceneManager.Instance.next_scene.Contains("evel");
            ChooseCurentImage(isLevel);

            Time.timeScale = 1;

            // Load receives false, so its wait-for-key branch is skipped even for level scenes.
            StartCoroutine(Load(false));
        }

        IEnumerator Load(bool isLevel)
        {
            // Keeps the loading screen alive while the new scene activates; Load destroys it at
            // the end.
            DontDestroyOnLoad(gameObject);
            progress.transform.GetChild(0).gameObject.SetActive(false);
            SceneManager.Instance.StartLoading();
            // Backdating the start by 0.2 s keeps the first rate division away from a zero or tiny
            // elapsed time.
            float startTime = Time.time - 0.2f;

            progress.fillAmount = 0;
            while (progress.fillAmount < 1)
            {
                yield return null;
                // The rate is reported progress over elapsed seconds, so progress 0.5 after 1 s
                // gives 0.5 per second. The bar adds this rate each frame until it is full.
                amountSpeed = SceneManager.Instance.GetLoadProgress() / (Time.time - startTime);
                progress.fillAmount += amountSpeed * Time.deltaTime;
            }
            progress.fillAmount = 1;
            if (isLevel)
            {
                progress.transform.GetChild(0).gameObject.SetActive(true);
                while (!Input.anyKey)
                    yield return null;

            }
            SceneManager.Instance.ActivateScene();
            // Uses a realtime wait, so it still ends if the new scene sets the time scale to zero.
            yield return new WaitForSecondsRealtime(0.5f);

            Destroy(gameObject);
        }

        private void ChooseCurentImage(bool isLevel)
        {
            Photo.GetComponent<CImageHolder>().RandomSprite();
            if (!isLevel)
                Name.transform.parent.gameObject.SetActive(false);
            else
            {
                transform.Find("Line").gameObject.SetActive(false);
                Name.text = TextReplaceController.GetLevelName(GameController.CurrentLevelNumber);
                QuoteText.text = TextReplaceController.GetTextThroughParameter<int>("ToLevelString", GameController.CurrentLevelNumber);

            }
        }
    }
}

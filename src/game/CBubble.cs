/*
 * Shows a tooltip bubble next to a point on screen. ShowBubble(BubbleInfo) fills the rows for
 * costs, workers, income, current and after effects and remaining uses, then starts a timer. When
 * the delay passes, Update calls the parameterless ShowBubble, which places the bubble and keeps
 * it inside its parent rect. ShowDeficit asks for a second layout in LateUpdate that hides the
 * normal rows and lists only what is missing. While the bubble is up, a resource-change listener
 * refreshes the cost rows and Update drives the progress bar from the info's load delegate.
 * BubbleInfo carries the data for one display.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CBubble : MonoBehaviour
    {
        public GameObject bubble;
        /// <summary>
        /// Holds the info currently shown; UpdateBuble, Update and ShowBubbleDeficit all read it
        /// after ShowBubble(BubbleInfo) has replaced it.
        /// </summary>
        BubbleInfo bubbleInfo = new BubbleInfo();
        RectTransform bubbleRectTransform;
        [SerializeField] Text Title;
        [SerializeField] CBubbleLine NeedRow, NeedRowDeficit, WorkerNeedRowDeficit, WorkerNeedRow, IncomeRow, NowRow, AfterRow, LeftRow;
        [SerializeField] Image HeroImage, Picture, ProgressBar;
        public Sprite[] PeopleTypeToSprite;

        public AudioClip BubleStartSound;
        public AudioClip BubleClickSound;
        public AudioClip BubleBadClickSound;
        public AudioClip BubleNeedResourcesSound;
        AudioSource audioSource;

        private void Start()
        {
            bubble.SetActive(true);
            bubbleRectTransform = bubble.GetComponent<RectTransform>();
            // Every change in resource counts calls UpdateBuble, so cost colours and deficit
            // amounts stay current while the bubble is open.
            ResourseLevelManager.Instance.OnResourceCountChange.AddListener(UpdateBuble);
            audioSource = gameObject.AddComponent<AudioSource>();

        }


        public void ShowBubble(BubbleInfo _bubbleInfo)
        {
            // A null title means nothing to show; the previous info and layout are left as they
            // were.
            if (_bubbleInfo.title == null)
                return;

            bubbleInfo = _bubbleInfo;

            // RemoveNegativeValues runs on the lists returned by Copy rather than on the ones the
            // caller passed in.
            bubbleInfo.needRes = bubbleInfo.needRes.Copy();
            bubbleInfo.incomRes = bubbleInfo.incomRes.Copy();
            bubbleInfo.needRes.RemoveNegativeValues();
            bubbleInfo.incomRes.RemoveNegativeValues();
            Title.text = bubbleInfo.title;

            TextReplaceController.SetTextParametr(Title);
            // While a discount is active, affordable costs are drawn in dark green instead of
            // black.
            NeedRow.DefaultColor = CLevelController.Instance.Discount ? new Color(0f, 0.5f, 0f): Color.black;
            NeedRow.FillBubbleLine(bubbleInfo.needRes, true, false);
            WorkerNeedRow.FillBubbleLine(bubbleInfo.needWorkers, false, false);
            // Income is shown with bonuses applied; the stored list stays without them, so a
            // second ShowBubble with the same info does not apply them again.
            IncomeRow.FillBubbleLine(ResourseLevelManager.Instance.UseAllIncomeResourcesBonus(bubbleInfo.incomRes), false, bubbleInfo.isChoice);
            Picture.sprite = bubbleInfo.bigSprite;
            Picture.gameObject.SetActive(Picture.sprite != null);
            // Each Now/After row is filled twice, at slot 1 for the second income and slot 0 for
            // the main one; the text overload sets the row's visibility on every call, so the slot
            // 0 text decides whether the row shows.
            NowRow.FillBubbleLine(_bubbleInfo.buildingSecondIncom, TextReplaceController.GetTextByKey(_bubbleInfo.nowSecondText), false, false, 1);
            AfterRow.FillBubbleLine(_bubbleInfo.buildingSecondIncom, TextReplaceController.GetTextByKey(_bubbleInfo.afterSecondText), false, false, 1);
            NowRow.FillBubbleLine(_bubbleInfo.buildingIncom, TextReplaceController.GetTextByKey(_bubbleInfo.nowText), false, false, 0);
            AfterRow.FillBubbleLine(_bubbleInfo.buildingIncom, TextReplaceController.GetTextByKey(_bubbleInfo.afterText), false, false, 0);

            LeftRow.FillBubbleLine(null, bubbleInfo.timesLeft.ToString(), false, false, 0);
            // The text overload has just activated the row, because a number's text is never
            // empty; this hides it again when timesLeft is 0 or less.
            LeftRow.gameObject.SetActive(LeftRow.gameObject.activeSelf && bubbleInfo.timesLeft > 0);

            // The bar's grandparent holds the whole progress widget; it is shown only when a load
            // delegate exists for Update to poll.
            ProgressBar.transform.parent.parent.gameObject.SetActive(bubbleInfo.getLoad != null);
            NeedRowDeficit.gameObject.SetActive(false);
            WorkerNeedRowDeficit.gameObject.SetActive(false);

            // Placement is delayed by deltaTime (0.2 s by default); until then the bubble keeps
            // its previous position.
            endTime = Time.time + _bubbleInfo.deltaTime;
            isTimeSet = true;

            // A pivot below the rect's bottom edge makes the bubble sit above its anchor point;
            // the parameterless ShowBubble may flip it to hang below.
            bubbleRectTransform.pivot = new Vector2(0.5f, -0.17f);
        }

        /// <summary>
        /// Runs from LateUpdate. It hides every normal row, fills the two deficit rows and places
        /// the bubble at once, without the delay ShowBubble(BubbleInfo) uses.
        /// </summary>
        void ShowBubbleDeficit()
        {

            NeedRow.gameObject.SetActive(false);
            IncomeRow.gameObject.SetActive(false);
            WorkerNeedRow.gameObject.SetActive(false);
            Picture.gameObject.SetActive(false);
            NowRow.gameObject.SetActive(false);
            AfterRow.gameObject.SetActive(false);
            LeftRow.gameObject.SetActive(false);
            ProgressBar.transform.parent.parent.gameObject.SetActive(false);

            NeedRowDeficit.FillBubbleLine(ResourseLevelManager.Instance.GetResourcesDeficit(bubbleInfo.needRes), false, false);
            WorkerNeedRowDeficit.FillBubbleLine(bubbleInfo.needWorkersDeficit, false, false);
            ShowBubble();
        }

        void UpdateBuble()
        {
            // Rows are refreshed only while the bubble object is active and only for rows
            // currently shown, so the normal and deficit layouts are never mixed.
            if (!bubble.activeSelf)
                return;
            if (NeedRow.gameObject.activeSelf)
            {
                NeedRow.FillBubbleLine(bubbleInfo.needRes, true, false);
            }
            if (NeedRowDeficit.gameObject.activeSelf)
            {
                NeedRowDeficit.FillBubbleLine(ResourseLevelManager.Instance.GetResourcesDeficit(bubbleInfo.needRes), false, false);
            }
        }

        void Update()
        {
            if (bubbleInfo.getLoad != null)
            {
                ProgressBar.fillAmount = bubbleInfo.getLoad();
            }

            // Placement happens once per ShowBubble(BubbleInfo); clearing isTimeSet stops it from
            // repeating every frame.
            if (!isTimeSet || Time.time < endTime)
                return;

            ShowBubble();
            isTimeSet = false;
        }

        void ShowBubble()
        {
            // z is set to -25 here and to -100 in HideBubble; the object stays active either way.
            bubbleRectTransform.position = new Vector3(bubbleInfo.position.x, bubbleInfo.position.y, -25f);
            Vector2 pos = bubbleRectTransform.anchoredPosition;

            // Check top border
            Vector2 halfParentSize = bubble.transform.parent.GetComponent<RectTransform>().sizeDelta/2;
            // The check reads the anchored position that results from the world position set
            // above. Example: parent height 1080 (half 540), pos.y 300, bubble height 250: 300 +
            // 250 + 15 = 565 ≥ 540, so the pivot flips and the bubble hangs below the point.
            if (pos.y + bubbleRectTransform.sizeDelta.y + 15 >= halfParentSize.y)
                bubbleRectTransform.pivot = new Vector2(0.5f, 1.17f);

            // This clamps x so the whole width stays inside the parent. Example: parent 1920 wide
            // (half 960) and bubble 400 wide give cornerX 760, so a pos.x of 900 becomes 760 and
            // -900 becomes -760.
            float cornerX = halfParentSize.x - bubbleRectTransform.sizeDelta.x / 2;
            if (pos.x > cornerX)
            {
                pos.x = cornerX;
            }
            else if ( pos.x < -cornerX)
            {
                pos.x = -cornerX;
            }
            bubbleRectTransform.anchoredPosition = pos;
        }

        public void HideBubble()
        {
            bubbleRectTransform.position = new Vector3(bubbleRectTransform.position.x, bubbleRectTransform.position.y, -100f);
            // Clearing the timer stops a pending placement from bringing the bubble back after it
            // was hidden.
            isTimeSet = false;
        }
        bool isShowDeficit = false;
        float endTime;
        bool isTimeSet = false;
        public void ShowDeficit()
        {
            // This only sets a flag; LateUpdate draws the deficit after every Update of the frame,
            // so several calls in one frame draw it once.
            isShowDeficit = true;
        }
        void LateUpdate()
        {
            if (isShowDeficit)
            {
                isShowDeficit = false;
                ShowBubbleDeficit();
            }
        }
        public bool IsBubbleVisible()
        {
            return bubble.activeSelf;
        }
        internal void NeedResourcesSound()
        {
            SoundManager.StartSound(this, audioSource, BubleNeedResourcesSound, 0f);
        }
        public void ClickSound()
        {
            SoundManager.StartSound(this, audioSource,BubleClickSound, 0f);
        }
        public void BadClickSound()
        {
            SoundManager.StartSound(this, audioSource, BubleBadClickSound, 0f);
        }
    }



    /// <summary>
    /// BubbleInfo is one display's worth of bubble data. The parameterless constructor gives a
    /// non-null empty title, so ShowBubble accepts it; the other constructor passes its title
    /// through, and a null title makes ShowBubble do nothing.
    /// </summary>
    public class BubbleInfo
    {
        public string title;
        public Vector2 position;
        public ResourceList needRes;
        public ResourceList needWorkers;
        internal ResourceList needWorkersDeficit;
        public ResourceList incomRes;
        public bool isChoice;
        public E_PEOPLE_TYPE hero;
        public Sprite bigSprite;
        public Sprite buildingIncom;
        internal Sprite buildingSecondIncom;
        internal string nowSecondText;
        internal string afterSecondText;
        public string nowText;
        public string afterText;
        /// <summary>
        /// The progress value complet starts at -1 in both constructors.
        /// </summary>
        internal Quaternion imageRotation = Quaternion.identity;
        public int timesLeft;
        public float deltaTime;
        public float complet;
        public GetLoad getLoad;

        public BubbleInfo()
        {
            title = string.Empty;
            position = Vector3.zero;
            needRes = ResourceList.EmptyResourceList;
            incomRes = ResourceList.EmptyResourceList;
            needWorkers = ResourceList.EmptyResourceList;
            needWorkersDeficit = ResourceList.EmptyResourceList;
            hero = E_PEOPLE_TYPE.E_WORKER;
            bigSprite = null;
            buildingIncom = null;
            nowText = "";
            afterText = "";
            deltaTime = 0.2f;
            complet = -1;
            getLoad = null;
        }
        /// <summary>
        /// Null resource lists become ResourceList.EmptyResourceList, so the rows never receive
        /// null from these fields. The default hero here is E_TIME, while the parameterless
        /// constructor uses E_WORKER.
        /// </summary>
        public BubbleInfo(string _title, Vector2 _position, ResourceList _needRes = null, ResourceList _incomRes = null, E_PEOPLE_TYPE _hero = E_PEOPLE_TYPE.E_TIME, Sprite _bigSprite = null)
        {
            title = _title;
            position = _position;
            needRes = _needRes != null ? _needRes : ResourceList.EmptyResourceList;
            incomRes = _incomRes != null ? _incomRes : ResourceList.EmptyResourceList;
            needWorkers = ResourceList.EmptyResourceList;
            needWorkersDeficit = ResourceList.EmptyResourceList;
            hero = _hero;
            bigSprite = _bigSprite;
            buildingIncom = null;
            nowText = "";
            afterText = "";
            deltaTime = 0.2f;
            complet = -1;
            getLoad = null;
        }
    }
}

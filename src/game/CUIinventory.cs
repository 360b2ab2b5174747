/*
 * Keeps a six-slot inventory strip in the UI, and a base for level buttons that take their id from
 * their object name. The enabled CUIinventory registers itself as the static instance that
 * ChangeInventoryObject writes through, so callers need no reference to it; when none is
 * registered, the call does nothing. Each slot wraps one child of the panel, holds a sprite and a
 * count, and hides itself when the count falls to zero, which frees it for another sprite.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CUIinventory : MonoBehaviour
    {
        static private CUIinventory Instance;
        CInventoryUIObject[] inventoryUI_list;
        public GameObject inventory_panel;

        void OnEnable()
        {
            Instance = this;
            // The slots are built on the first enable only; a later enable keeps them and the
            // items they hold.
            if (inventoryUI_list != null)
                return;
            inventoryUI_list = new CInventoryUIObject[6];
            for (int i = 0; i < inventoryUI_list.Length; i++)
            {
                // The panel's first six children become the slots, in sibling order.
                Transform t = inventory_panel.transform.GetChild(i);
                inventoryUI_list[i] = new CInventoryUIObject(t.gameObject);
            }
        }

        void OnDestroy()
        {
            Instance = null;
        }

        void Start()
        {
        }

        static public void ChangeInventoryObject(Sprite _sprite, int _count)
        {
            if (Instance == null)
            {
                return;
            }
            if (_sprite == null)
            {
                return;
            }
            // A sprite already in a slot adds to that slot; sprites are compared as object
            // references.
            for (int i = 0; i < Instance.inventoryUI_list.Length; i++)
            {
                CInventoryUIObject slot = Instance.inventoryUI_list[i];
                if (slot.getIconSprite() == _sprite)
                {
                    slot.changeCount(_count);
                    return;
                }
            }
            // Otherwise the first slot without a sprite takes it. When all six are taken, the
            // change is dropped.
            for (int i = 0; i < Instance.inventoryUI_list.Length; i++)
            {
                CInventoryUIObject slot = Instance.inventoryUI_list[i];
                if (slot.getIconSprite() == null)
                {
                    slot.setIconSprite(_sprite);
                    slot.changeCount(_count);
                    return;
                }
            }
        }

        /// <summary>
        /// i must name a slot that holds a sprite, since the text key is that sprite's name. The
        /// bubble appears offset left and down from the slot, and needs a CBubble on this object.
        /// </summary>
        public void ShowBubble(int i)
        {
            BubbleInfo info = new BubbleInfo(TextReplaceController.GetTextByKey(inventoryUI_list[i].getIconSprite().name),
                inventoryUI_list[i].getPosition() - new Vector2(1.5f, 0.4f));
            GetComponent<CBubble>().ShowBubble(info);
        }
    }

    class CInventoryUIObject
    {
        GameObject base_image;
        Text count_text;
        ParticleSystem flash;
        Image icon_image;
        int count;

        public CInventoryUIObject(GameObject _base_image)
        {

            base_image = _base_image;
            // The icon is the fourth Image in the order GetComponentsInChildren returns, which
            // counts the slot's own Image.
            icon_image = base_image.GetComponentsInChildren<Image>()[3];
            count_text = base_image.GetComponentInChildren<Text>();
            flash = base_image.GetComponentInChildren<ParticleSystem>();
            count = 0;
            setIconSprite(null);
            base_image.SetActive(false);
        }

        public void changeCount(int add)
        {
            count += add;
            // A count at or below zero hides the slot and clears its sprite, so the slot can be
            // reused. For example, 2 plus -3 gives 0. A new sprite given a negative count is
            // placed and then cleared at once.
            if (count <= 0)
            {
                count = 0;
                base_image.SetActive(false);
                setIconSprite(null);
                return;
            }
            count_text.text = count.ToString();
            if (add > 0)
            {
                // Only a gain reveals the slot; a decrease keeps the current visibility.
                base_image.SetActive(true);
            }
            // Stopping before playing restarts the flash on each change, even while it is still
            // playing.
            flash.Stop();
            flash.Play();
        }

        public Sprite getIconSprite()
        {
            return icon_image.sprite;
        }
        public void setIconSprite(Sprite _sprite)
        {
            icon_image.sprite = _sprite;
        }

        public Vector2 getPosition()
        {
            return base_image.transform.position;
        }
    }

    public abstract class CartoonLevelButton : MonoBehaviour
    {
        [SerializeField] protected Button _cartoonButton;
        protected int _cartoonID;

        public abstract void SetCartoon(MapLevelData levelData);

        void Awake()
        {
            // The id is every digit in the object's name read as one number: Cartoon_12 gives 12,
            // and A1B2 also gives 12. A name with no digits makes int.Parse throw.
            _cartoonID = int.Parse(string.Join("", gameObject.name.Where(ch => char.IsDigit(ch))));
        }

        public int CartoonID { get { return _cartoonID; } }

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset, which fills in the
        /// button from the same object.
        /// </summary>
        private void Reset()
        {
            _cartoonButton = GetComponent<Button>();
        }
    }
}

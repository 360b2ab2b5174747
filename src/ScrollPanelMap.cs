/*
 * Activates the panel and fills its Header and Text children from the localized strings key +
 * "_name" and key + "_text".
 */
using game;
using UnityEngine;
using UnityEngine.UI;

public class ScrollPanelMap : MonoBehaviour
{
    public void SetText(string key)
    {
        this.gameObject.SetActive(true);
        var nameText = transform.Find("Header").GetComponent<Text>();
        var descriptionText = transform.Find("Text").GetComponent<Text>();
        nameText.text = TextReplaceController.GetTextByKey(key + "_name");
        descriptionText.text = TextReplaceController.GetTextByKey(key + "_text");
    }
}

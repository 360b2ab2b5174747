/*
 * One present in the room: toggles its image object and drives the isUnlock animator parameter.
 */
using game;
using UnityEngine;
using UnityEngine.UI;

public class PresentView : MonoBehaviour
{
    [SerializeField]
    private Image _image;
    private Animator _animatorController;
    [SerializeField]
    private int _indexUnlock;
    public bool Image { 
        get => _image.enabled; 
        set => _image.enabled = value;
    }
    public int IndexUnlock => _indexUnlock;
    /// <summary>
    /// Hash computed once and shared by every instance.
    /// </summary>
    static int isUnlock = Animator.StringToHash("isUnlock");

    public void TurnImage(bool t) {
        _animatorController = GetComponent<Animator>();
        _image.gameObject.SetActive(t);
    }

    public void Unclock() {
        _animatorController = GetComponent<Animator>();
        _animatorController.SetTrigger(isUnlock);
    }

    /// <summary>
    /// Uses the Animator cached by TurnImage or Unclock, so one of those must run first.
    /// </summary>
    public void StopUnclock() {
        _animatorController.SetBool(isUnlock, false);
    }
}

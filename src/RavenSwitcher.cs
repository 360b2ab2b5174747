/*
 * Shows or hides a raven marker by setting its flag, collider and image together. TurnEffect swaps
 * its red effect for the blue one.
 */
using UnityEngine;

public class RavenSwitcher : MonoBehaviour
{
    private Collider2D _collider;
    [SerializeField] private GameObject image, blue, red;
    public bool _isTurn = false;

    private void Awake()
    {
        _collider = GetComponent<Collider2D>();
    }

    public void TurnOnRaven(bool isTurn)
    {
        _isTurn = isTurn;
        _collider.enabled = isTurn;
        image.SetActive(isTurn);
    }

    public void TurnEffect()
    {
        red.SetActive(false);
        blue.SetActive(true);
    }
}

/*
 * Fades the sprite to alpha 0.2 while the mouse is over it and back to full otherwise, at 2 alpha
 * per second, so a full fade takes 0.4 s.
 */
using UnityEngine;

public class Sequoia : MonoBehaviour
{
    private Collider2D hitbox;
    private SpriteRenderer render;

    private Color color = Color.white;
    // Start is called before the first frame update
    void Start()
    {
        hitbox = GetComponent<Collider2D>();
        hitbox.enabled = false;
        render = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        var mousePoint = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The collider is on only for the overlap test and is turned off again, so it stays off
        // between frames.
        hitbox.enabled = true;
        color.a += Time.deltaTime * 2f * (hitbox.OverlapPoint(mousePoint) ? -1 : 1);
        hitbox.enabled = false;
        color.a = Mathf.Min(Mathf.Max(color.a, 0.2f), 1);
        render.color = color;
        Debug.Log(hitbox.OverlapPoint(mousePoint));
    }
}

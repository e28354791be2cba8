/*
 * Copies the alp field into a sprite's alpha every frame, so whatever changes alp fades the
 * sprite; the sprite defaults to this object's own UISprite.
 */
using UnityEngine;

public class NguiSpriteAlpAni : MonoBehaviour
{
    public float alp;
    public UISprite getSprite;

    void Awake()
    {
        if (getSprite == null)
        {
            getSprite = this.GetComponent<UISprite>();
        }
    }

    void Update()
    {
        if (getSprite != null)
        {
            getSprite.alpha = alp;
        }
    }
}

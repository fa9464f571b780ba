/*
 * Holds a UIButton and its UISprite so other scripts can reach both.
 */
using UnityEngine;

public class dhUISpriteButton : MonoBehaviour
{
    public UIButton Button;
    public UISprite Sprite;
}

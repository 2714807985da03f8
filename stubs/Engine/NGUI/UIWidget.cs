// Stand-in for NGUI's widgets: UIRect, UIWidget, UIBasicSprite, UISprite, UITexture and UILabel.
// They only keep what the game sets (text, sprite name, texture, fill, alpha); nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    // Opacity, 0..1; TweenAlpha drives it.
    public float alpha { get; set; } = 1f;
}

public class UIWidget : UIRect
{
}

public abstract class UIBasicSprite : UIWidget
{
    float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp(value, 0f, 1f); }
    }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName;

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture { get; set; }
    public Shader shader { get; set; }
}

public class UILabel : UIWidget
{
    string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

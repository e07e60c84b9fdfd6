// Stand-in for the NGUI widget library: the widget base with its colour, and the label, sprite and
// texture widgets with the members the game's panels set.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    [SerializeField] private float m_fillAmount = 1f;

    // The filled part of the sprite, kept between 0 and 1.
    public float fillAmount
    {
        get { return m_fillAmount; }
        set { m_fillAmount = Mathf.Clamp01(value); }
    }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

/*
 * Draws one rich-text label on screen in a 16-point font through OnGUI. Other scripts set its
 * text, position and color with the setters.
 */
using UnityEngine;

public class FontManager : MonoBehaviour {

    public GUISkin GuiFontSkin;

    private GUIStyle style;
    private string text_ = null;
    private int x_ = 0;
    private int y_ = 0;
    private Color color_ = Color.white;

    void Awake()
    {
        style = new GUIStyle();

        style.richText = true;
        // GuiFontSkin must be assigned before Awake runs, or this line throws.
        style.font = GuiFontSkin.font;

        style.fontSize = 16;
        style.normal.textColor = color_;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI()
    {
        if (text_ == null)
            return;

        style.normal.textColor = color_;
        // The width is the text length times the font size, so 10 characters give a 160 by 16
        // pixel box; rich-text tags count toward Length.
        Rect position = new Rect(x_, y_, text_.Length * style.fontSize, style.fontSize);

        GUI.Label(position, text_, style);
    }

    public void SetFontPosition(int x, int y)
    {
        x_ = x;
        y_ = y;
    }

    public void SetFontText(string text)
    {
        text_ = text;
    }

    public void SetFontColor(Color col)
    {
        color_ = col;
    }
}

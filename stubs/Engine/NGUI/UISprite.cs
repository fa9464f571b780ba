// Stand-in for NGUI's UISprite and UISpriteData: keeps the atlas and sprite name; atlases hold no art,
// so a sprite's atlas data reports the widget's current size.
public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	public UISpriteData GetAtlasSprite()
	{
		return new UISpriteData { width = width, height = height };
	}
}

public class UISpriteData
{
	public int width;
	public int height;
}

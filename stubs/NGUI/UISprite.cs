// Stand-in for NGUI's UISprite: a widget that shows a named sprite of an atlas.
public class UISprite : UIWidget
{
	public string spriteName = "";
}

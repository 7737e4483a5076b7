// Stand-in for NGUI's UILabel: a text widget (text, font, line width, shadow/outline effect).
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	public UIFont font;
	public int lineWidth;
	public Effect effectStyle = Effect.None;
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
}

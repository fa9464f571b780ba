// Stand-in for NGUI's UITexture: keeps the texture; MakePixelPerfect takes the texture's size.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;

	public override void MakePixelPerfect()
	{
		if (mainTexture != null)
		{
			width = mainTexture.width;
			height = mainTexture.height;
		}
	}
}

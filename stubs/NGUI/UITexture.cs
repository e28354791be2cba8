// Stands in for NGUI's UITexture: a widget that shows a texture. It draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	Texture mTexture;
	Material mMaterial;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public Material material
	{
		get { return mMaterial; }
		set { mMaterial = value; }
	}

	public override void MakePixelPerfect()
	{
		if (mTexture != null)
			SetDimensions(mTexture.width, mTexture.height);
	}
}

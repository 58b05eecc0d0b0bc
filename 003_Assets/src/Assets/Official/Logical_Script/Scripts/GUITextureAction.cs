/*
 * Draws a localized texture into a screen rectangle with Unity's immediate-mode GUI. The texture
 * is tinted by Color and fitted according to scaleMode, alphaBlend and imageAspect. Play does
 * nothing, so the drawing happens entirely in Draw, which must run inside OnGUI.
 */
using Inspector;
using UnityEngine;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "GUI Texture" )]
	public class GUITextureAction : LogicAction {

		[SerializeField]
		Localization.TextureID texture;
		[SerializeField]
		Rect position = new Rect( 0, 0, 0, 0 );
		[SerializeField]
		Color color = Color.white;
		[SerializeField]
		ScaleMode scaleMode = ScaleMode.ScaleToFit;
		[SerializeField]
		bool alphaBlend = true;
		[SerializeField]
		float imageAspect = 1f;

		[Inspect]
		public Localization.TextureID Texture {
			get { return texture; }
			set { texture = value; }
		}

		[Inspect]
		public Rect Position {
			get { return position; }
			set { position = value; }
		}

		[Inspect]
		public Color Color {
			get { return color; }
			set { color = value; }
		}

		[Inspect]
		public ScaleMode ScaleMode {
			get { return scaleMode; }
			set { scaleMode = value; }
		}

		[Inspect]
		public bool AlphaBlend {
			get { return alphaBlend; }
			set { alphaBlend = value; }
		}

		[Inspect]
		public float ImageAspect {
			get { return imageAspect; }
			set { imageAspect = value; }
		}

		public override bool Play() {
			return false;
		}
		public override void Draw() {
			base.Draw();

			// Returning here, before GUI.color is changed, leaves nothing to restore when no
			// texture is set.
			if ( texture == null ) {
				return;
			}

			Color lastColor = GUI.color;
			GUI.color = Color;

			// The TextureID becomes a Texture2D through its explicit conversion operator.
			GUI.DrawTexture( position, (Texture2D)texture, scaleMode, alphaBlend, imageAspect );

			GUI.color = lastColor;
		}
	}
}

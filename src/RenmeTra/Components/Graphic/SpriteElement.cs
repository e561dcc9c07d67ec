namespace RenmeTra.Components.Graphic {
using UnityEngine;

/// <summary>
/// One sprite of a SpriteGroupCanvas: where it is drawn, how large and in which colour.
/// </summary>
public class SpriteElement {
	public Sprite Sprite { get; set; }
	public Vector2 Position { get; set; }
	public Vector2 Scale { get; set; } = Vector2.one;
	public Color SpriteColor { get; set; } = Color.white;
}
}

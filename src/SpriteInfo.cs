using System;
using UnityEngine;

/// <summary>
/// UVs of the cells of a 2x2 atlas, four corners each: bottom left, bottom right, top right, top left.
/// Frame 01 is the top left cell, 02 the top right and 03 the bottom left.
/// </summary>
public class SpriteInfo
{
	[NonSerialized]
	public static Vector2[] SPRITE_X4_FRAME_01 = { new Vector2(0, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 1), new Vector2(0, 1) };
	[NonSerialized]
	public static Vector2[] SPRITE_X4_FRAME_02 = { new Vector2(0.5f, 0.5f), new Vector2(1, 0.5f), new Vector2(1, 1), new Vector2(0.5f, 1) };
	[NonSerialized]
	public static Vector2[] SPRITE_X4_FRAME_03 = { new Vector2(0, 0), new Vector2(0.5f, 0), new Vector2(0.5f, 0.5f), new Vector2(0, 0.5f) };
}

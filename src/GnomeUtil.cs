/*
 * Debug helpers: a frame-stamped log line and scene-view drawings of Rects and sliders. A slider
 * is a 1 by 0.2 box around a position with a ray from its left edge whose length is the width
 * times t. The Period overload draws an X instead while the period is inactive.
 */
using UnityEngine;

public class GnomeUtil
{
	public static void FrameLog(string message)
	{
		Debug.Log("[Frame " + Time.frameCount + "]" + "\t" + message);
	}

	public static void DrawDebugSlider(Vector3 position, float t, Color color)
	{
		var rect = Gnomath.CenteredRect(position, 1f, 0.2f);
		DrawDebugRect(rect, color);
		var point = new Vector3(
			x: rect.xMin,
			y: (rect.yMax + rect.yMin) / 2,
			z: position.z
		);

		// t is not clamped, so values outside 0..1 draw the ray past the box or leftward.
		Debug.DrawRay(point, Vector3.right * rect.width * t, color);
	}

	public static void DrawDebugSlider(Vector3 position, Period period, Color color)
	{
		var rect = Gnomath.CenteredRect(position, 1f, 0.2f);
		DrawDebugRect(rect, color);
		if (period.IsActive)
		{
			var point = new Vector3(
				x: rect.xMin,
				y: (rect.yMax + rect.yMin) / 2,
				z: position.z
			);

			Debug.DrawRay(point, Vector3.right * rect.width * period.T, color);
		}
		else
		{
			DrawDebugX(rect, color);
		}
	}

	public static void DrawDebugRect(Rect rect, Color color)
	{
		// The corners are Vector2, so the box is drawn at z = 0.
		Debug.DrawLine(Gnomath.TopLeft(rect), Gnomath.TopRight(rect), color);
		Debug.DrawLine(Gnomath.TopRight(rect), Gnomath.BottomRight(rect), color);
		Debug.DrawLine(Gnomath.BottomRight(rect), Gnomath.BottomLeft(rect), color);
		Debug.DrawLine(Gnomath.BottomLeft(rect), Gnomath.TopLeft(rect), color);
	}

	public static void DrawDebugX(Rect rect, Color color)
	{
		Debug.DrawLine(
			start: Gnomath.TopLeft(rect), 
			end: Gnomath.BottomRight(rect), 
			color: color
		);

		Debug.DrawLine(
			start: Gnomath.TopRight(rect), 
			end: Gnomath.BottomLeft(rect), 
			color: color
		);
	}
}

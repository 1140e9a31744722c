/*
 * Static helpers for gameplay and debug math: distance-scaled splash damage, clamped inverse
 * interpolation over Range, tests against a transform's unit box, guarded division, clock and
 * percent formatting, and Rect corners. AOEDamage gathers colliders in a sphere, resolves each one
 * to the requested component type and sends damage through that type's own call.
 */
using UnityEngine;

public static class Gnomath
{
	public static void AOEDamage<T>(GameObject attacker, Turret turret, Vector3 aoePosition, float minRadius, float maxRadius, int minDamage, int maxDamage, bool killsEnemies, bool shootsFire)
		where T : MonoBehaviour
	{
		// Only colliders on layers 8, 9 and 11 are returned by the overlap below.
		int layerMask = 1 << 8 | 1 << 9 | 1 << 11;

		var collidersHit = Physics.OverlapSphere(aoePosition, maxRadius, layerMask);
		T target;
		foreach (var collider in collidersHit)
		{
			target = collider.GetComponent<T>();

			// For Enemy, a collider carrying PeonTrigger is resolved to the Enemy on its parent.
			if (!target && typeof(T) == typeof(Enemy))
			{
				PeonTrigger pt = collider.GetComponent<PeonTrigger>();
				if (pt)
				{
					target = pt.transform.parent.GetComponent<T>();
				}
			}

			if (!target)
				continue;

			// Distance is measured to the collider's transform position, not to its nearest
			// surface.
			float distance = Vector3.Magnitude(collider.transform.position - aoePosition);
			if (typeof(T) == typeof(Enemy))
			{
				if (distance < minRadius)
				{
					target.GetComponent<Enemy>().TakeDamageFromPlayer(maxDamage, attacker, killsEnemies, true, turret);
				}
				else
				{
					// Damage falls linearly from maxDamage at minRadius to minDamage at maxRadius.
					// With radii 2 and 6, damage 20 to 100 and distance 4, the ratio is 0.5 and
					// the damage is 60. Mathf.Lerp clamps a ratio above 1, so the damage becomes
					// minDamage. maxRadius must exceed minRadius.
					float distThroughRange = (distance - minRadius) / (maxRadius - minRadius);
					int damage = Mathf.RoundToInt(Mathf.Lerp(maxDamage, minDamage, distThroughRange));
					target.GetComponent<Enemy>().TakeDamageFromPlayer(damage, attacker, killsEnemies, true, turret);
				}

				if (shootsFire)
				{
					Globals.BurnEnemy(target.gameObject, attacker, turret);
				}
			}
			else if (typeof(T) == typeof(Block))
			{
				// Blocks get the same falloff, but only the amount is passed on.
				if (distance < minRadius)
				{
					target.GetComponent<Block>().MonsterAttack(maxDamage);
				}
				else
				{
					float distThroughRange = (distance - minRadius) / (maxRadius - minRadius);
					int damage = Mathf.RoundToInt(Mathf.Lerp(maxDamage, minDamage, distThroughRange));
					target.GetComponent<Block>().MonsterAttack(damage);
				}
			}
			else if (typeof(T) == typeof(PlayerMovement))
			{
				if (distance < minRadius)
				{
					target.transform.parent.GetComponent<PlayerKillableControls>().MonsterAttack(maxDamage, Vector3.zero, null);
				}
				else
				{
					float distThroughRange = (distance - minRadius) / (maxRadius - minRadius);
					int damage = Mathf.RoundToInt(Mathf.Lerp(maxDamage, minDamage, distThroughRange));
					target.transform.parent.GetComponent<PlayerKillableControls>().MonsterAttack(damage, Vector3.zero, null);
				}
			}
		}
	}

	public static bool IsValueBetween(float value, Range range)
	{
		return range.Contains(value);
	}

	public static float Unlerp(float min, float max, float value)
	{
		// Range sorts its ends, so Unlerp(10, 0, 2) is 0.2, not 0.8.
		var range = new Range(min, max);
		return Unlerp(range, value);
	}

	public static float Unlerp(Range range, float value)
	{
		return Mathf.Clamp((value - range.Min) / range.Delta, 0f, 1f);
	}

	public static Vector3 NearestPointOnOOBB(Transform transform, Vector3 target)
	{
		Vector3 anchoredVector = (target - transform.position);
		// The offset converts to a Vector4 with w = 0, so only rotation and scale apply; that is
		// why the position is subtracted first and added back at the end. The box is the local
		// cube from -0.5 to 0.5, so at scale 2 the target (3, 0, 0) clamps to (1, 0, 0).
		Vector3 localSpaceVector = transform.worldToLocalMatrix * anchoredVector;
		localSpaceVector.x = Mathf.Clamp(localSpaceVector.x, -0.5f, 0.5f);
		localSpaceVector.y = Mathf.Clamp(localSpaceVector.y, -0.5f, 0.5f);
		localSpaceVector.z = Mathf.Clamp(localSpaceVector.z, -0.5f, 0.5f);
		Vector3 worldSpaceVector = transform.localToWorldMatrix * localSpaceVector;

		return transform.position + worldSpaceVector;
	}

	public static bool IsPointInsideOOBBInclusive(Transform transform, Vector3 target)
	{
		Vector3 anchoredVector = (target - transform.position);
		Vector3 localSpaceVector = transform.worldToLocalMatrix * anchoredVector;
		return (-0.5f <= localSpaceVector.x) && (localSpaceVector.x <= 0.5f) &&
			(-0.5f <= localSpaceVector.y) && (localSpaceVector.y <= 0.5f) &&
			(-0.5f <= localSpaceVector.z) && (localSpaceVector.z <= 0.5f);
	}

	/// <summary>
	/// Points exactly on a face count as outside here, unlike in the inclusive test.
	/// </summary>
	public static bool IsPointInsideOOBBExclusive(Transform transform, Vector3 target)
	{
		Vector3 anchoredVector = (target - transform.position);
		Vector3 localSpaceVector = transform.worldToLocalMatrix * anchoredVector;
		return (-0.5f < localSpaceVector.x) && (localSpaceVector.x < 0.5f) &&
			(-0.5f < localSpaceVector.y) && (localSpaceVector.y < 0.5f) &&
			(-0.5f < localSpaceVector.z) && (localSpaceVector.z < 0.5f);
	}

	public static float SafeDivide(float a, float b)
	{
		// A zero divisor becomes 1, so SafeDivide(5, 0) returns 5.
		return a / (b != 0 ? b : 1);
	}

	public static string FormatTime(float total)
	{
		// 3725.7 seconds gives 1 hour, 2 minutes and 5.7 seconds, shown as 01:02:05 with the
		// seconds truncated.
		int hours = (int)(total / (60 * 60));
		int minutes = (int)((total - (60 * 60 * hours)) / 60);
		float seconds = total - (60 * 60 * hours) - (60 * minutes);

		return (hours < 10 ? "0" : "") + hours + ":" +
			(minutes < 10 ? "0" : "") + minutes + ":" +
			(seconds < 10 ? "0" : "") + (int)seconds;

	}

	public static bool IntersectAABB(Bounds b1, Bounds b2)
	{
		// Only x and y are compared, so z is ignored; touching edges count as overlap.
		return (b1.min.x <= b2.max.x && b1.max.x >= b2.min.x) &&
			   (b1.min.y <= b2.max.y && b1.max.y >= b2.min.y);
	}

	/// <summary>
	/// Return whole number percentage rounded to the nearest whole number.
	/// </summary>
	/// <param name="numerator">The smaller value of the percentage</param>
	/// <param name="denominator">The larger value of the percentage</param>
	/// <returns>Percentage</returns>
	public static int GetRoundedPercent(float numerator, float denominator)
	{
		if (denominator == 0)
		{
			return 0;
		}

		return Mathf.RoundToInt(numerator * 100f / denominator);
	}

	/// <summary>
	/// Get a Rect centered on a position with the width and height given.
	/// </summary>
	public static Rect CenteredRect(Vector3 position, float width, float height)
	{
		var rect = new Rect(
			position.x - width / 2,
			position.y - height / 2,
			width,
			height
		);
		return rect;
	}

	public static Vector2 TopLeft(Rect rect)
	{
		// Top pairs with yMin and bottom with yMax in all four corner helpers.
		var topLeft = new Vector2(
			x: rect.xMin,
			y: rect.yMin
		);
		return topLeft;
	}

	public static Vector2 TopRight(Rect rect)
	{
		var topRight = new Vector2(
			x: rect.xMax,
			y: rect.yMin
		);
		return topRight;
	}

	public static Vector2 BottomLeft(Rect rect)
	{
		var bottomLeft = new Vector2(
			x: rect.xMin,
			y: rect.yMax
		);
		return bottomLeft;
	}

	public static Vector2 BottomRight(Rect rect)
	{
		var bottomRight = new Vector2(
			x: rect.xMax,
			y: rect.yMax
		);
		return bottomRight;
	}
}

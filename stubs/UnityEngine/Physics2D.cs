// Stand-in for Unity's 2D physics (Rigidbody2D, Collider2D as a box, Physics2D, LayerMask), plain:
// gravity and velocity move bodies, bodies stand on static solid colliders, trigger enters are sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float gravityScale = 1;
		public Vector2 position { get => transform.position; set => transform.position = value; }

		// A force over one step, on a mass of 1.
		public void AddForce(Vector2 force) => velocity += force * Time.deltaTime;
	}

	// A box of size (world units) centred on its transform.
	public class Collider2D : Component
	{
		public Vector2 size = new Vector2(1, 1);
		public bool isTrigger;

		internal Rigidbody2D body
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody2D>() is Rigidbody2D found)
						return found;
				return null;
			}
		}

		public bool IsTouching(Collider2D collider) => this && collider && Physics2D.Overlap(this, collider);
	}

	public static class Physics2D
	{
		internal static HashSet<(Collider2D, Collider2D)> sTouching = new HashSet<(Collider2D, Collider2D)>();
		internal static HashSet<(int, int)> sIgnored = new HashSet<(int, int)>();

		// Project setting: colliders on these two layers never meet.
		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			sIgnored.Add((layer1, layer2));
			sIgnored.Add((layer2, layer1));
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			foreach (Collider2D c in Colliders())
			{
				Vector2 d = c.transform.position - (Vector3)point;
				float x = Math.Max(Math.Abs(d.x) - c.size.x / 2, 0), y = Math.Max(Math.Abs(d.y) - c.size.y / 2, 0);
				if ((layerMask & 1 << c.gameObject.layer) != 0 && x * x + y * y <= radius * radius)
					return c;
			}
			return null;
		}

		static List<Collider2D> Colliders() => Engine.sObjects.SelectMany(g => g.mComponents).OfType<Collider2D>().ToList();

		// How far apart two boxes are on each axis: both negative when they overlap.
		static Vector2 Gap(Collider2D a, Collider2D b)
		{
			Vector2 d = a.transform.position - b.transform.position;
			return new Vector2(Math.Abs(d.x) - (a.size.x + b.size.x) / 2, Math.Abs(d.y) - (a.size.y + b.size.y) / 2);
		}

		internal static bool Overlap(Collider2D a, Collider2D b)
		{
			Vector2 gap = Gap(a, b);
			return gap.x < 0 && gap.y < 0;
		}

		internal static void Step()
		{
			List<Collider2D> colliders = Colliders();
			foreach (Rigidbody2D body in Engine.sObjects.Select(g => g.GetComponent<Rigidbody2D>()).Where(b => b != null).ToList())
			{
				Vector2 v = body.velocity + new Vector2(0, -9.81f * body.gravityScale * Time.deltaTime);
				body.position = body.position + v * Time.deltaTime;
				// pushed out of platforms the short way; the speed into them is cut, and resting on one stops sideways speed
				foreach (Collider2D c in colliders.Where(c => c.gameObject == body.gameObject && !c.isTrigger))
					foreach (Collider2D s in colliders.Where(s => !s.isTrigger && s.body == null && Overlap(c, s)))
					{
						Vector2 gap = Gap(c, s), d = c.transform.position - s.transform.position, p = body.position;
						if (gap.x > gap.y)
						{
							p.x += d.x > 0 ? -gap.x : gap.x;
							v.x = v.x * d.x < 0 ? 0 : v.x;
						}
						else
						{
							p.y += d.y > 0 ? -gap.y : gap.y;
							v.y = v.y * d.y < 0 ? 0 : v.y;
							v.x = d.y > 0 ? 0 : v.x;
						}
						body.position = p;
					}
				body.velocity = v;
			}
			// a pair with a trigger that starts to overlap: not a body's own colliders with each other
			var touching = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && a.body != b.body && a && b && !sIgnored.Contains((a.gameObject.layer, b.gameObject.layer))
						&& Overlap(a, b) && touching.Add((a, b)) && !sTouching.Contains((a, b)))
					{
						Engine.Send(new[] { a.gameObject }, "OnTriggerEnter2D", b);
						Engine.Send(new[] { b.gameObject }, "OnTriggerEnter2D", a);
					}
				}
			sTouching = touching;
		}
	}

	public struct LayerMask
	{
		static List<string> sNames = new List<string> { "Default" };

		public int value;

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };

		// A layer name gets the next free number the first time it is asked for.
		public static int NameToLayer(string layerName)
		{
			if (!sNames.Contains(layerName))
				sNames.Add(layerName);
			return sNames.IndexOf(layerName);
		}
	}
}

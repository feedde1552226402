// Stand-in for Dreamteck Splines (Dreamteck.Splines): a spline of straight pieces, a follower that
// rides it and a projector that finds the nearest point on it.
using UnityEngine;

namespace Dreamteck.Splines
{
	/// <summary>Its points, in its object's space, joined by straight pieces.</summary>
	public class SplineComputer : MonoBehaviour
	{
		public Vector3[] points;

		Vector3 Point(int i) => transform.TransformPoint(points[i]);

		internal float Length
		{
			get
			{
				float length = 0;
				for (int i = 1; i < points.Length; i++)
				{
					length += (Point(i) - Point(i - 1)).magnitude;
				}
				return length;
			}
		}

		/// <summary>The point at that share of the length, and the direction of its piece.</summary>
		internal Vector3 Evaluate(double percent, out Vector3 direction)
		{
			float left = (float)percent * Length;
			for (int i = 1; ; i++)
			{
				Vector3 from = Point(i - 1), piece = Point(i) - from;
				float length = piece.magnitude;
				direction = piece;
				if (left <= length || i == points.Length - 1)
				{
					return from + piece * (length == 0 ? 0 : Mathf.Clamp(left / length, 0, 1));
				}
				left -= length;
			}
		}

		/// <summary>The percent of the spline point nearest to the position.</summary>
		internal double Project(Vector3 position)
		{
			float best = float.MaxValue, bestAt = 0, walked = 0;
			for (int i = 1; i < points.Length; i++)
			{
				Vector3 from = Point(i - 1), piece = Point(i) - from, gap = position - from;
				float length = piece.magnitude;
				float along = length == 0 ? 0 : Mathf.Clamp((gap.x * piece.x + gap.y * piece.y + gap.z * piece.z) / length, 0, length);
				float distance = (from + piece * (length == 0 ? 0 : along / length) - position).magnitude;
				if (distance < best)
				{
					best = distance;
					bestAt = walked + along;
				}
				walked += length;
			}
			return walked == 0 ? 0 : bestAt / walked;
		}
	}

	public class SplineSample
	{
		public double percent;
	}

	public class TransformModule
	{
		/// <summary>Degrees, turned after facing along the spline.</summary>
		public Vector3 rotationOffset;
	}

	public class SplineFollower : MonoBehaviour
	{
		public SplineComputer computer;
		public float followSpeed;
		public Transform character;
		public SplineSample result = new SplineSample();
		public TransformModule motion = new TransformModule();

		/// <summary>Puts the follower at that percent at once.</summary>
		public void SetPercent(double percent)
		{
			result.percent = percent < 0 ? 0 : percent > 1 ? 1 : percent;
			if (computer != null)
			{
				transform.position = computer.Evaluate(result.percent, out var direction);
				transform.rotation = Quaternion.LookRotation(direction) * Quaternion.Euler(motion.rotationOffset);
			}
		}

		/// <summary>Moves on by followSpeed units a second.</summary>
		private void Update()
		{
			if (computer != null)
			{
				SetPercent(result.percent + followSpeed * Time.deltaTime / computer.Length);
			}
		}
	}

	public class SplineProjector : MonoBehaviour
	{
		public SplineComputer computer;

		public SplineSample result => new SplineSample { percent = computer.Project(transform.position) };
	}
}

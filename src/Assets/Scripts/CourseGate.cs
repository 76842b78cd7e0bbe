/*
 * Plain data holder for one course checkpoint: placement, facing, rider demand, scene objects and
 * crossing size.
 */
using UnityEngine;

namespace Zalnovan
{
	public class CourseGate
	{
		public Vector3 position;
		public Vector3 forward;
		public string label;
		public string gait;
		public bool jump;
		public bool halt;

		public GameObject root;
		public LineRenderer ring;
		public float width = 5f;
		public float height = 0.7f;
	}
}

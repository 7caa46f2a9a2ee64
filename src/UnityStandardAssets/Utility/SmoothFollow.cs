using UnityEngine;

namespace UnityStandardAssets.Utility
{
	public class SmoothFollow : MonoBehaviour
	{
		// The target we are following
		public Transform target;
		// The distance in the x-z plane to the target
		public float distance = 10.0f;
		// the height we want the camera to be above the target
		public float height = 5.0f;
		/// <summary>
		/// Damping values are multiplied by Time.deltaTime and used as lerp fractions. At 0 the
		/// camera never turns or rises; damping 3 at 60 fps closes 5% of the gap each frame.
		/// </summary>
		public float rotationDamping;
		public float heightDamping;

		// Use this for initialization
		private void Awake()
		{
			// Replaces any target set in the Inspector with the object tagged "Vehicle". If no
			// such object exists, the GetComponent call throws before LateUpdate runs.
			target = GameObject.FindGameObjectWithTag("Vehicle").GetComponent<Transform>();
		}

		void Start()
		{
		    
     	}

		// Update is called once per frame
		void LateUpdate()
		{
			// Early out if we don't have a target
			if (!target)
				return;

			// Calculate the current rotation angles
			var wantedRotationAngle = target.eulerAngles.y;
			var wantedHeight = target.position.y + height;

			var currentRotationAngle = transform.eulerAngles.y;
			var currentHeight = transform.position.y;

			// Damp the rotation around the y-axis
			currentRotationAngle = Mathf.LerpAngle(
				currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

			// Damp the height
			currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

			// Convert the angle into a rotation
			var currentRotation = Quaternion.Euler(0f, currentRotationAngle, 0f);

			// Set the position of the camera on the x-z plane to:
			// distance meters behind the target
			transform.position = target.position;
			// Only yaw is damped. The target's pitch and roll never affect the offset.
			transform.position -= currentRotation * Vector3.forward * distance;

			// Set the height of the camera
			transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

			// Always look at the target
			transform.LookAt(target);
        }
	}
}

/*
 * Destroys its own GameObject m_TimeOut seconds after Awake, one second by default, optionally
 * detaching children first so they survive.
 */
using UnityEngine;

namespace UnityStandardAssets.Utility
{
	public class TimedObjectDestructor : MonoBehaviour
	{
		[SerializeField] private bool m_DetachChildren;
		[SerializeField] private float m_TimeOut = 1.0f;

		// Use this for initialization
		private void Awake() {
			Invoke("DestroyNow", m_TimeOut);
		}

		private void DestroyNow ()
		{
			if (m_DetachChildren) {
				transform.DetachChildren();
			}
			DestroyObject (gameObject);
		}

	}
}

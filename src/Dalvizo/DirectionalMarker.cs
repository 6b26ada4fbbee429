/*
 * Moves a marker onto the follow transform on each physics step. While awake, it also turns the
 * marker each frame so that it faces away from the target on the horizontal plane.
 */
using UnityEngine;

namespace Dalvizo
{
	[RequireComponent(typeof(Rigidbody))]
public class DirectionalMarker : MonoBehaviour
{
	
		Transform trans;
		public Transform target;
		public Transform follow;

		public bool isAwake;

		public void Start ()
		{
			trans = this.transform;
		}


		// Update is called once per frame
		public void Update () 
		{
			if(isAwake && target)
			{
				// Reflects the target through the marker at the marker's own height, e.g. marker
				// at x=0 and target at x=3 gives x=-3.
				Vector3 necessaryRotation = 2 * trans.position - new Vector3(target.position.x, trans.position.y, target.position.z);
				trans.LookAt(necessaryRotation, Vector3.up);
			}
		}


		public void FixedUpdate ()
		{
			if(follow)
			{
				trans.transform.position = follow.position;	
			}
		}

	
		public void SetLookAtTarget(Transform t)
		{
			target = t;
		}

		public void SetFollowTarget(Transform t)
		{
			follow = t;
		}
	}
}

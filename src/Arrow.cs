/*
 * Fires a pooled arrow and later retires it. SetArrow turns physics back on and launches the arrow
 * from a shot transform. One coroutine keeps its collider off for ArrowManager's FriendlyFire
 * seconds, and another deactivates the arrow after maxActiveTime. A collision freezes the arrow
 * and parents it to whatever it hit.
 */
using System.Collections;

using UnityEngine;

namespace Braroria
{
    public class Arrow : MonoBehaviour
    {
		public Rigidbody rigidBody;
		public new Collider collider;

		public float maxActiveTime = 5f;

		public void SetArrow(Transform transformShot, float power)
		{
			Initialise();

			rigidBody.MovePosition(transformShot.position);
			rigidBody.rotation = transformShot.rotation;

			rigidBody.velocity = Vector3.zero;

			rigidBody.AddForce(transformShot.forward * power);
		}

		private void Initialise()
		{
			enabled = true;

			rigidBody.useGravity = rigidBody.detectCollisions = true;
			rigidBody.isKinematic = false;

			// A pooled arrow that hit something before is no longer carried by it.
			transform.parent = null;
			// The object is activated before the coroutines start, because Unity cannot start
			// coroutines on an inactive object.
			gameObject.SetActive(true);
			collider.isTrigger = false;
			collider.enabled = false;
			StartCoroutine(DisableArrow());
			StartCoroutine(ActivateArrowCollider());
		}

		private IEnumerator ActivateArrowCollider()
		{
			yield return new WaitForSeconds(ArrowManager.Instance.FriendlyFire);

			collider.enabled = true;
		}

		private IEnumerator DisableArrow()
		{
			yield return new WaitForSeconds(maxActiveTime);

			enabled = false;
			rigidBody.velocity = Vector3.zero;
			rigidBody.detectCollisions = false;
			rigidBody.useGravity = false;
			gameObject.SetActive(false);
		}

		private void OnCollisionEnter(Collision collisionObject)
		{
			// As a kinematic trigger the arrow stops reacting to physics; Initialise undoes each
			// of these settings when the arrow is reused.
			collider.isTrigger = true;
			rigidBody.isKinematic = true;
			rigidBody.useGravity = false;
			rigidBody.velocity = Vector3.zero;
			rigidBody.angularVelocity = Vector3.zero;

			transform.parent = collisionObject.transform;
		}
	}
}

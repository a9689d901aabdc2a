/*
 * Rotates target with this object as pivot: both are detached and target becomes this object's
 * child, so setting this object's world rotation swings target along. Both are then detached again
 * and returned to their former parents.
 */
using UnityEngine;

public class RotationPivot : MonoBehaviour {

		public Transform target;

		public void SetRotation(Quaternion newRotation) {
			var oldParent = transform.parent;
			var targetParent = target.transform.parent;

			RemoveParents();

			target.transform.SetParent(transform);

			transform.rotation = newRotation;

			RemoveParents();

			// Change the parents back to what they were before.
			transform.SetParent(oldParent);
			target.transform.SetParent(targetParent);
		}

		private void RemoveParents() {
			target.transform.SetParent(null);
			transform.SetParent(null);
		}
}

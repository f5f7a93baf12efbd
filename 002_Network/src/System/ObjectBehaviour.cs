using UnityEngine;
using System.Collections.Generic;

namespace System {
	/// <summary>
	/// The base of the objects that a PrefabPool issues and retrieves: its node in the pool's list of
	/// issued objects, its animator, and the view helpers that the puzzle objects share.
	/// </summary>
	public class ObjectBehaviour : MonoBehaviour
	{
		public LinkedListNode<ObjectBehaviour> mNode;
		protected Animator mAnimator;

		public virtual void Awake() {
			mNode = new LinkedListNode<ObjectBehaviour>(this);
			mAnimator = GetComponent<Animator>();
		}

		public virtual void onIssue() {
		}

		public virtual void onRetrieve() {
		}

		/// <summary>
		/// Sets the local x and y, keeping z.
		/// </summary>
		public void setViewPosition(float x, float y) {
			transform.localPosition = new Vector3(x, y, transform.localPosition.z);
		}

		public void setViewPosition(Vector3 position) {
			setViewPosition(position.x, position.y);
		}

		public Vector3 getViewPosition() {
			return transform.localPosition;
		}

		public void renderEnable(bool enable) {
			GetComponent<Renderer>().enabled = enable;
		}

		public void setActive(bool active) {
			gameObject.SetActive(active);
		}
	}
}

using UnityEngine;

namespace System {
	/// <summary>
	/// A MonoBehaviour of which one instance lives at a time, the same pattern as NetworkTask&lt;T&gt;:
	/// the first instance registers itself and runs onInitialize once; when it is destroyed it runs
	/// onFinalize and unregisters. instance finds the live component, or makes one on a new object.
	/// </summary>
	public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
	{
		private static T mInstance;

		public static T instance {
			get {
				// A destroyed instance compares equal to null, so a new one is looked up.
				if (mInstance == null) {
					T found = (T)FindObjectOfType(typeof(T));
					if (found == null) {
						found = new GameObject(typeof(T).Name).AddComponent<T>();
					}
					initialize(found);
				}
				return mInstance;
			}
		}

		private static void initialize(T instance) {
			if (mInstance == null) {
				mInstance = instance;
				mInstance.onInitialize();
			}
		}

		private void Awake() {
			initialize((T)this);
		}

		private void OnDestroy() {
			if (ReferenceEquals(mInstance, this)) {
				onFinalize();
				mInstance = null;
			}
		}

		public virtual void onInitialize() {
		}

		public virtual void onFinalize() {
		}
	}
}

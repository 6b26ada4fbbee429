/*
 * Base MonoBehaviour that adds no-op methods of common signatures and lazily cached Rigidbody and
 * Rigidbody2D lookups.
 */
using UnityEngine;

public abstract class MinotiaBehaviour : MonoBehaviour {
	
#region empty methods

	protected void __EmptyBool(bool b) { }
	protected void __EmptyVoid() { }
	protected void __EmptyFloat(float f) { }
	protected void __EmptyInt(int i) { }
	
#endregion // empty methods
	
#region caching components
	
	[HideInInspector]
	Rigidbody rbody;
	[HideInInspector]
	public Rigidbody CachedRigidbody {
		get {
			if(!rbody) {
				// Looked up on first access. A missing component is not cached, so GetComponent
				// runs again on each access until one exists.
				rbody = GetComponent<Rigidbody>();
				if(!rbody) return null;
			}
			return rbody;
		}
	}
	
	[HideInInspector]
	Rigidbody2D rbody2D;
	[HideInInspector]
	public Rigidbody2D CachedRigidbody2D {
		get {
			if(!rbody2D) {
				rbody2D = GetComponent<Rigidbody2D>();
				if(!rbody2D) return null;
			}
			return rbody2D;
		}
	}
	
#endregion // caching components
}

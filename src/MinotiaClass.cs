/*
 * Plain base class outside the engine's object types, giving subclasses a name, no-op methods and
 * static access to the engine's object finders.
 */
using UnityEngine;

public class MinotiaClass {

	#region Unique name of the class

	string mName;
	public string name {
		get {
			// Resolved on first read from the runtime type, so each subclass reports its own class
			// name.
			if (string.IsNullOrEmpty(mName)) mName = GetType().Name;
        	return mName;
		}
	}

	#endregion // Unique name of the class
	
#region empty methods

	protected void __EmptyBool(bool b) { }
	protected void __EmptyVoid() { }
	protected void __EmptyFloat(float f) { }
	protected void __EmptyInt(int i) { }
	
#endregion // empty methods

	// The engine's two finders, for subclasses, which are not engine objects themselves.
	protected static T FindObjectOfType<T>() where T : Object { return Object.FindObjectOfType<T>(); }
	protected static T[] FindObjectsOfType<T>() where T : Object { return Object.FindObjectsOfType<T>(); }

}

/*
 * Stores a MonoBehaviour given at construction and exposes it read-only to subclasses.
 */
using UnityEngine;

public class MinotiaService 
{	
	MonoBehaviour _coroutineAnchor;

	public MinotiaService(MonoBehaviour coroutineAnchor) {
		_coroutineAnchor = coroutineAnchor;
	}

	protected MonoBehaviour coroutineAnchor {
		get { return _coroutineAnchor; }
	}
}

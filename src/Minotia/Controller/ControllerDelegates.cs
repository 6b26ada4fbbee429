using UnityEngine;

namespace Minotia.Controller
{
	// scene controller
	public delegate void SceneControllerDelegate(SceneController.SceneState state);

}

using UnityEngine;

namespace Minotia.Controller
{
	// scene controller
	public delegate void SceneControllerDelegate(SceneController.SceneState state);

	// two-button alert
	public delegate void DoubleAlertDelegate(string title, string body, System.Action action1, System.Action action2, string button1Label, string button2Label);

	// view request
	public delegate void ViewChangeDelegate(MinotiaViewController viewController);

}

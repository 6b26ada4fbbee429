/*
 * Zenject installer that binds ApplicationController, ApplicationModel and SceneController as
 * singles; SceneController is also bound as IInitializable and ITickable so the container drives
 * its Initialize and Tick.
 */
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using Minotia.Controller;

public class FrameworkInstaller : MonoInstaller
{
	public override void InstallBindings()
	{
		Container.Bind<ApplicationController>().ToSingle<ApplicationController>();
        Container.Bind<ApplicationModel>().ToSingle<ApplicationModel>();

		Container.Bind<SceneController>().ToSingle<SceneController>();
		Container.Bind<IInitializable>().ToSingle<SceneController>();
		Container.Bind<ITickable>().ToSingle<SceneController>();
	}
}

/*
 * Runs the base framework bindings, then adds one shared DalvizoFacebookService binding.
 */
using UnityEngine;
using Zenject;

public class OverridenFrameworkInstaller : FrameworkInstaller
{
    public override void InstallBindings()
    {
		base.InstallBindings();
		
		Container.Bind<DalvizoFacebookService>().ToSingle<DalvizoFacebookService>();
    }
}

/*
 * Failure screen view; each lifecycle override just calls the base MinotiaView implementation.
 */
using UnityEngine;
using Minotia.View;
using Minotia;

namespace Minotia.View
{
	public class FailureView : MinotiaView
	{
		public override void willAppear()
		{
			base.willAppear();
		}

		public override void didAppear()
		{

			base.didAppear();
		}

		public override void willDisappear()
		{
			base.willDisappear();
		}
		
		public override void didDisappear()
		{
			base.didDisappear();
		}

	}
}

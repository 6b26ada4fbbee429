using UnityEngine;
using Dalvizo;

namespace Minotia.View
{
	public class QuitterView : MinotiaView
	{
		/// <summary>
		/// Adds nothing to MinotiaView; each lifecycle override only calls the base.
		/// </summary>
		public QuitterView(){}
		public override void willAppear ()
		{
			base.willAppear();
		}

		public override void didAppear ()
		{
			base.didAppear();
		}
		
		public override void willDisappear ()
		{
			base.willDisappear();
		}
		
		public override void didDisappear ()
		{
			base.didDisappear();
		}

	}
}

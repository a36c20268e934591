/*
 * Event arguments carrying a SortOption that is set once in the constructor and cannot change
 * afterwards.
 */
using System;

namespace App.Claims
{
	public class TargetEventArgs : System.EventArgs
	{
		private SortOption _target;

		public TargetEventArgs(SortOption target)
		{
			Target = target;
		}

		public SortOption Target
		{
			get
			{
				return _target;
			}

			private set
			{
				_target = value;
			}
		}
	}
}

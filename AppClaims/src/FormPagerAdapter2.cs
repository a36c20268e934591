/*
 * Pager adapter that asks an IFragmentFactory for the page count and for each page fragment,
 * holding the factory only through a weak reference so the adapter does not keep it alive.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http.Headers;
using System;using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;

namespace App.Claims
{
	public class FormPagerAdapter2 : FragmentStatePagerAdapter
	{
		private readonly WeakReference<IFragmentFactory> factory;

		public FormPagerAdapter2(FragmentManager fragmentManager, IFragmentFactory fragmentFactory)
				: base(fragmentManager)
		{
			this.factory = new WeakReference<IFragmentFactory>(fragmentFactory);
		}

		public FormPagerAdapter2(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override int Count
		{
			get
			{
				// Reports no pages once the factory has been collected.
				return this.factory.TryGetTarget(out IFragmentFactory fragmentFactory) ? fragmentFactory.Count : 0;
			}
		}

		public override AndroidX.Fragment.App.Fragment GetItem(int position)
		{
			if (!this.factory.TryGetTarget(out IFragmentFactory fragmentFactory))
			{
				return null;
			}

			// Out-of-range positions are clamped: with Count 4, position -2 builds page 0 and
			// position 6 builds page 3.
			if (position < 0)
			{
				position = 0;
			}
			else if (position >= this.Count)
			{
				position = this.Count - 1;
			}

			return fragmentFactory.Build(position);
		}
	}
}

/*
 * Event arguments that carry one ProviderSearchMode value, set when constructed and replaceable
 * later through Item.
 */
namespace App.Claims
{
	public sealed class ItemEventArgs : System.EventArgs
	{
		private ProviderSearchMode item;

		public ItemEventArgs(ProviderSearchMode item)
		{
			Item = item;
		}
		public ProviderSearchMode Item
		{
			get
			{
				return item;
			}
			set
			{
				item = value;
			}
		}
	}
}

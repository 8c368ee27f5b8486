/*
 * Holds one selected cart entry, works out its total price and display colour, and adds "mit " in
 * front of names that aren't options.
 */
using System;
namespace BelvoLix.Infrastructure
{
	public class ShoppingCartItemSelection
	{
		public int Quantity { get; set; }
		public string ChoiceGroupId { get; set; }
		public int ChoiceItemId { get; set; }
		public string Name { get; set; }
		public decimal Price { get; set; }
		public bool IsOption { get; set; }
		/// <summary>
		/// Example: Quantity 3 at Price 1.50 gives 4.50.
		/// </summary>
		public decimal TotalPrice => Quantity * Price;

		public Xamarin.Forms.Color Color => Xamarin.Forms.Color.FromHex(IsOption ? "#3ea3d1" : "#209a68");

		public string FormattedName
		{
			get
			{
				if (IsOption)
					return Name;
				if (!string.IsNullOrWhiteSpace(Name))
				{
					// The case-insensitive check keeps a name already starting with "mit " from
					// getting it twice; null or blank names are returned unchanged.
					if (!Name.StartsWith("mit ", StringComparison.OrdinalIgnoreCase))
						return "mit " + Name;
					else
						return Name;
				}
				else
					return Name;
			}
		}
	}
}

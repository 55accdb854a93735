// Stands in for the app store's purchase receipt (what Google Play / the App Store hand back for a paid product).
namespace AppStore
{
	public class Receipt
	{
		public string productId;
		public string purchaseData;
		public string signature;
	}
}

/*
 * Defines in-app purchase product name strings: four numbered packs and one product for removing
 * ads.
 */
namespace EasyMobile
{
	public static class EM_IAPConstants {

		public const string Product_pack1 = "pack1";
		public const string Product_pack2 = "pack2";
		public const string Product_pack3 = "pack3";
		public const string Product_pack4 = "pack4";
		public const string Product_removeads = "removeads";
	}
}

/*
 * Pairs a product's display name with its product code.
 */
namespace ZendaRa
{
	public class Product
	{
		public string ProductName { get; set; }
		public string ProductCode { get; set; }
	}
}

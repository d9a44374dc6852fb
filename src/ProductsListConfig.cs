/// <summary>
/// Plain data holder for a product's name and two integer values, set by the constructor and
/// changeable afterward.
/// </summary>
public class ProductsListConfig 
{
	public ProductsListConfig(string newName, int newValueHC, int newValueSC)
	{
		ProductName = newName;
		ProductValueOfHC = newValueHC;
		ProductValueOfSC = newValueSC;
	}


	public string ProductName{get; set;}
	public int ProductValueOfHC{get; set;}
	public int ProductValueOfSC{get; set;}
	
		
	
}

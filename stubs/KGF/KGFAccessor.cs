// Stands in for the third-party KGF framework (Kolmich Game Framework): KGFAccessor, of which the
// code calls only the nested delegate type ActionDelegator (KGFDelegate).
public class KGFAccessor
{
	public delegate void ActionDelegator(object theSender, System.EventArgs theArgs);
}

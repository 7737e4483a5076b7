/*
 * Keeps decorators in a list and walks it as a ring: getFirstDecorator picks a random start, then
 * getNext advances with wraparound, sharing nextNo and firstNo, so getFirstDecorator must come
 * first.
 */
using System.Collections;

public class DecorationRingList
{
	private ArrayList deco;
	private int nextNo;
	private int firstNo;

	public DecorationRingList()
	{
		deco = new ArrayList();
	}
	
	public void addDecorator(PrefabModelDecorator deco)	
	{
		this.deco.Add(deco);
	}
	
	public void removeDecorator(PrefabModelDecorator deco)
	{
		this.deco.Remove(deco);
	}
	
	public PrefabModelDecorator getFirstDecorator(System.Random rand)
	{
        if (this.deco.Count == 0) return null;
		nextNo = rand.Next(0,deco.Count);
		firstNo = nextNo;
		return (PrefabModelDecorator) this.deco[nextNo];
	}
	
	public bool getNext(out PrefabModelDecorator deco)
	{
	 	if(nextNo < this.deco.Count-1)
		{
			nextNo++;
		}
		else
		{
			nextNo = 0;	
		}
		
		// Reaching the start index again ends the walk; with 3 decorators and start 1, getNext
		// yields 2, then 0, then false.
		if(nextNo != firstNo)
		{
			deco = (PrefabModelDecorator) this.deco[nextNo];
			return true;
		}
		else 
		{
			deco = null;
			return false;	
		}
	}
}

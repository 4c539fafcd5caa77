/*
 * Holds count and price pairs in insertion order. The Add(int, int) method together with
 * IEnumerable lets collection initializers such as { { 1, 2 }, { 7, 14 } } build a list, as the
 * totem definitions do.
 */
using System.Collections;
using System.Collections.Generic;

public struct PricePair
{
    public int count;
    public int price;

    public PricePair(int count, int price)
    {
        this.count = count;
        this.price = price;
    }
}

public class PriceList : IEnumerable<PricePair>
{
    private const int CapacityDefault = 4;
    private List<PricePair> list;

    /// <summary>
    /// The default capacity of 4 only presizes the list; more pairs still fit.
    /// </summary>
    public PriceList() : this(CapacityDefault) { }

    public PriceList(int capacity)
    {
        list = new List<PricePair>(capacity);
    }

    public int Count
    {
        get
        {
            return list.Count;
        }
    }

    public PricePair this[int index]
    {
        get
        {
            return list[index];
        }
    }

    public void Add(int count, int price)
    {
        list.Add(new PricePair(count, price));
    }

    public IEnumerator<PricePair> GetEnumerator()
    {
        return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return list.GetEnumerator();
    }
}

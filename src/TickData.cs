/*
 * Plain data holder for an order number, a character id and two tick counts.
 */
using UnityEngine;

public class TickData
{
    internal int nOrderNumber;
    internal int CharId;
    internal int nGlobalTick;
    internal int nCharTick;
    public TickData()
    {
    }
}

/*
 * Order tutorial variant whose visitor is spawned with order id 1.
 */
using UnityEngine;

public class Tutorial_Order2 : Tutorial_OrderBase
{
    protected override int _GetOrderId()
    {
        return 1;
    }
}

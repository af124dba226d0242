/*
 * Order tutorial variant whose visitor is spawned with order id 5.
 */
using UnityEngine;

public class Tutorial_Order_ID1 : Tutorial_OrderBase
{
    protected override int _GetOrderId()
    {
        return 5;
    }
}

/*
 * Order tutorial variant whose visitor is spawned with order id 0.
 */
using UnityEngine;

public class Tutorial_Order_ID0 : Tutorial_OrderBase
{
    protected override int _GetOrderId()
    {
        return 0;
    }
}

/*
 * Row class that adds nothing to OrderLineDialogBase.
 */
using UnityEngine;

public class OrderLineMenuGachapin : OrderLineDialogBase
{
}

/*
 * Links a hit object to its CruiseShip through an inspector reference.
 */
using UnityEngine;

public class CruiseShipHit : MonoBehaviour 
{
    public CruiseShip cruiseShip;
}

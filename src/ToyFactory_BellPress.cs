/*
 * Relays a press-sound call to the assigned ToyFactory when one is set.
 */
using UnityEngine;

public class ToyFactory_BellPress : MonoBehaviour 
{
    public ToyFactory factory;
    public void PressSound()
    {
        if ( factory != null )
        {
            factory.PressSound();
        }
    }
}

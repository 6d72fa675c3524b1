/*
 * Picking up disables the passenger's collider, then deactivates its object.
 */
using UnityEngine;

public class Passenger : MonoBehaviour
{
    public Collider passengerCollider;

    public void PickupPassenger()
    {
        passengerCollider.enabled = false;
        gameObject.SetActive(false);
    }
}

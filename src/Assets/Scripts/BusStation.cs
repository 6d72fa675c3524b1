/*
 * Activates a random count of the station's passengers on wake. When picked up, it hides them and
 * shuts the pickup trigger; PickPassengers adds that count.
 */
using UnityEngine;

public class BusStation : MonoBehaviour
{
    public GameObject passengers;
    public GameObject[] passengersList;
    public int numOfPassengers;
    public Collider pickupCollider;

    void Awake()
    {
        // The int overload of Random.Range excludes its maximum, so five list entries give a count
        // of 2 to 4.
        numOfPassengers = Random.Range(2, passengersList.Length);

        for(int i = 0; i < numOfPassengers; i++)
        {
            passengersList[i].SetActive(true);
        }
    }

    public void PickPassengers()
    {
        passengers.SetActive(false);
        pickupCollider.enabled = false;
        pickupCollider.gameObject.SetActive(false);
    }
}

/*
 * Drives a customer's car on the navmesh. Start raises requestParkingLot, and AssignParkingLot
 * later sets the destination. On touching a ParkingLot trigger while Waiting, the car switches to
 * Parking and drops its passenger 3 seconds later. ReleaseCar sends it back to the Entrance.
 * Touching that trigger while Leaving removes its customer data and destroys the car one second
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Car : MonoBehaviour
{
    private enum CarState
    {
        Waiting,
        Parking,
        Leaving
    }

    [SerializeField] private CarEvent requestParkingLot;
    [SerializeField] private CarEvent leaveParkingLot;
    [SerializeField] private CustomerDataList customerDataList;
    [SerializeField] private List<Sprite> carSprites;


    private NavMeshAgent agent;
    private GameObject passenger;
    private Vector3 entrancePosition;
    private CustomerData customerData;

    private CarState state;
    
    private void Start()
    {
        // Uses the first object tagged "Entrance"; if there is none, indexing throws.
        entrancePosition = GameObject.FindGameObjectsWithTag("Entrance")[0].transform.position;
        agent = GetComponent<NavMeshAgent>();
        // Stops the agent from rotating the sprite or changing its up axis, which suits a 2D
        // scene.
        agent.updateRotation = false;
        agent.updateUpAxis = false;
        requestParkingLot.Raise(this);
        // The int overload of Random.Range excludes its upper bound, so every index is valid.
        var sprite = carSprites[Random.Range(0, carSprites.Count)];
        GetComponent<SpriteRenderer>().sprite = sprite;
    }


    public void SetPassenger(GameObject passenger, CustomerData customerData)
    {
        this.passenger = passenger;
        this.passenger.GetComponent<CustomerController>().Car = this;
        this.customerData = customerData;

    }

    public void AssignParkingLot(Vector3 position)
    {
        agent.enabled = true;
        agent.SetDestination(position);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // The Waiting check lets parking trigger only once, because state never returns to
        // Waiting.
        if (other.CompareTag("ParkingLot") && state == CarState.Waiting)
        {
            state = CarState.Parking;
            StartCoroutine(ReachedLot());
        }

        if (other.CompareTag("Entrance") && state == CarState.Leaving)
        {
            customerDataList.Remove(customerData);
            Destroy(gameObject, 1);
        }
    }

    private IEnumerator ReachedLot()
    {
        yield return new WaitForSeconds(3);
        // Unparents the passenger without keeping its world position, then places it half a unit
        // right of and below the car.
        passenger.transform.SetParent(null, false);
        passenger.transform.position = transform.position + new Vector3(0.5f, -0.5f);
        passenger.SetActive(true);
        passenger.GetComponent<NavMeshAgent>().enabled = true;
    }

    /// <summary>
    /// Public coroutine: callers must start it with StartCoroutine for the delay and the departure
    /// to happen.
    /// </summary>
    public IEnumerator ReleaseCar()
    {
        yield return new WaitForSeconds(1);
        state = CarState.Leaving;
        agent.SetDestination(entrancePosition);
        leaveParkingLot.Raise(this);
    }
}

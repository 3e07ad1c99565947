/*
 * Spawns customers together with their cars: one at start, then at most one every five seconds
 * while fewer customers exist than parking lots and the monthly marketing quota is not used up.
 * Each customer object is created inactive inside its car and given fresh data that the car and
 * the shared customer list also receive.
 */
using System.Collections;
using UnityEngine;

public class CustomerSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject customerPrefab;
    [SerializeField]
    private GameObject carPrefab;
    [SerializeField]
    private CustomerDataList customers;
    [SerializeField]
    private GameObjectList parkingLots;

    [SerializeField]
    private MarketingVariable marketingVariable;

    [SerializeField]
    private string[] firstnames;
    [SerializeField]
    private string[] lastnames;

    private int customersThisMonth = 0;

    void Start()
    {
        CreateCustomer();
        StartCoroutine(SpawnCustomer());
    }

    IEnumerator SpawnCustomer()
    {
        // The coroutine restarts itself after each wait instead of looping.
        yield return new WaitForSeconds(5);

        if (customers.Count() < this.parkingLots.Value.Count)
        {
            // The counter grows on every check that passes the parking test; with a quota of 3,
            // checks at counts 0, 1 and 2 spawn.
            if (this.customersThisMonth++ < this.marketingVariable.CustomersPerMonth)
            {
                CreateCustomer();
            }
        }

        StartCoroutine(SpawnCustomer());
    }

    private void CreateCustomer()
    {
        // Create car
        GameObject carObject = Instantiate(carPrefab);
        carObject.transform.position = this.transform.position;

        //Create customer
        GameObject customerObject = Instantiate(customerPrefab, carObject.transform);
        // Inactive, so the controller's Start, which needs CustomerData, cannot run before the
        // data is assigned below.
        customerObject.SetActive(false);
        CustomerData customer = new CustomerData();
        customer.Name = firstnames[UnityEngine.Random.Range(0, firstnames.Length)] + " " + lastnames[UnityEngine.Random.Range(0, lastnames.Length)];
        customer.PreferedRating = this.marketingVariable.AdvertisedRating;

        carObject.GetComponent<Car>().SetPassenger(customerObject, customer);
        // Add customer to list
        customers.Add(customer);

        customerObject.GetComponent<CustomerController>().CustomerData = customer;
    }

    public void MonthPassed()
    {
        customersThisMonth = 0;
    }

}

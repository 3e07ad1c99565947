/*
 * Hands out parking spaces to cars: usedLots maps each registered lot to whether it is taken,
 * parkedCars maps each car to its lot, and cars that arrive when nothing is free wait in a
 * first-in, first-out queue. ParkingLotAdded and ParkingLotRemoved keep the shared list and
 * usedLots in step, and a new or released space goes to the car that has waited longest.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParkingLotManager : MonoBehaviour
{
    [SerializeField]
    private GameObjectList parkingLots;

    private Dictionary<GameObject, bool> usedLots;

    private Dictionary<Car, GameObject> parkedCars;

    private Queue<Car> waitingCars;

    private void Awake()
    {
        usedLots = new Dictionary<GameObject, bool>();
        parkedCars = new Dictionary<Car, GameObject>();
        waitingCars = new Queue<Car>();
    }

    private void Start()
    {
    }

    public void ParkingLotAdded(GameObject parkingLot)
    {
        parkingLots.Value.Add(parkingLot);
        // Dictionary.Add throws if the same lot is added twice.
        usedLots.Add(parkingLot, false);

        if (waitingCars.Count > 0)
        {
            RegisterCar(waitingCars.Dequeue());
        }
    }

    public void ParkingLotRemoved(GameObject parkingLot)
    {
        parkingLots.Value.Remove(parkingLot);
        usedLots.Remove(parkingLot);
    }

    public void RegisterCar(Car car)
    {
        GameObject parkingLot;

        if (HasFreeParkingLot())
        {
            parkingLot = GetFreeParkingLot();
            car.AssignParkingLot(parkingLot.transform.position);
            parkedCars.Add(car, parkingLot);
        }
        else
        {
            waitingCars.Enqueue(car);
        }
    }

    private GameObject GetFreeParkingLot()
    {
        // Takes the first free lot in dictionary enumeration order and marks it as used before
        // returning it.
        foreach (var usedLot in usedLots)
        {
            if (usedLot.Value == false)
            {
                usedLots[usedLot.Key] = true;
                return usedLot.Key;
            }
        }

        return null;
    }

    private bool HasFreeParkingLot()
    {
        foreach (var used in usedLots.Values)
        {
            if (used == false)
            {
                return true;
            }
        }

        return false;
    }

    public void FreeParkingLot(Car car)
    {
        // The car must currently be parked, because a car that is waiting or was never registered
        // makes the indexer throw KeyNotFoundException.
        GameObject usedLot = parkedCars[car];
        // A lot removed while the car stood on it stays out of usedLots.
        if (usedLots.ContainsKey(usedLot))
        {
            usedLots[usedLot] = false;
        }
        parkedCars.Remove(car);

        if(waitingCars.Count < 1 || !HasFreeParkingLot())
        {
            return;
        }

        Car waitingCar = waitingCars.Dequeue();
        // HasFreeParkingLot has just found a free lot, so this call finds one.
        GameObject freeLot = GetFreeParkingLot();
        waitingCar.AssignParkingLot(freeLot.transform.position);
        parkedCars[waitingCar] = freeLot;
    }
}

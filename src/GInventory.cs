/*
 * Holds a list of game objects and returns the first one carrying a given tag, or null when none
 * does.
 */
using System.Collections.Generic;
using UnityEngine;

public class GInventory
{
    private List<GameObject> items = new List<GameObject>();

    public void AddItem(GameObject i)
    {
        // Duplicates are allowed; adding the same object twice stores it twice.
        items.Add(i);
    }

    public GameObject FindItemWithTag(string tag)
    {
        foreach (GameObject g in items)
        {
            // The search follows insertion order, so the earliest added object with the tag wins.
            if (g.CompareTag(tag))
            {
                return g;
            }
        }
        return null;
    }

    public void RemoveItem(GameObject i)
    {
        // Removes only the first occurrence of a duplicated object.
        items.Remove(i);
    }
}

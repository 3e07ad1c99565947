using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
///     A ScriptableObject Container for storing a list of LotInformation.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Lists/Lot Information List")]
public class LotInformationList : BaseList<LotInformation>
{
    private List<ContractData> contracts;
    public UnityEvent<int> EmptyContractsChanged { get; private set; }
    public int EmptyContracts { get; private set; }

    private void OnEnable()
    {
        base.OnEnable();
        EmptyContractsChanged = new UnityEvent<int>();
        contracts = new List<ContractData>();
    }

    /// <summary>
    ///     Adds a new Element to the list.
    /// </summary>
    /// <param name="entry">The new element.</param>
    public new void Add(LotInformation entry)
    {
        base.Add(entry);
        contracts.Add(entry.ContractData);
        entry.ContractData.ContractChanged.AddListener(ContractDataChanged);
        ContractDataChanged();
    }


    /// <summary>
    ///     Removes an element if it's in the list.
    /// </summary>
    /// <param name="entry">The element to be removed.</param>
    public new void Remove(LotInformation entry)
    {
        base.Remove(entry);
        contracts.Remove(entry.ContractData);
        entry.ContractData.ContractChanged.RemoveListener(ContractDataChanged);
        ContractDataChanged();
    }

    public List<ContractData> GetContracts()
    {
        return contracts;
    }

    public int CountContracts()
    {
        return contracts.Count;
    }

    private void ContractDataChanged()
    {
        var counter = 0;
        foreach (var contractData in contracts)
        {
            if (contractData.ShopData == null) counter++;
        }

        if (counter != EmptyContracts)
        {
            EmptyContracts = counter;
            EmptyContractsChanged.Invoke(EmptyContracts);
        }
    }
}

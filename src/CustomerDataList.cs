using UnityEngine;

/// <summary>
///     A ScriptableObject Container for storing a list of CustomerData.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Lists/Customer Data List")]
public class CustomerDataList : BaseList<CustomerData>
{
}

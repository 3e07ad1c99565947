using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     A ScriptableObject Container for storing a list of Unity GameObjects.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Lists/GameObjects List")]
public class GameObjectList : BaseVariable<List<GameObject>>
{
    private void OnEnable()
    {
        _value = new List<GameObject>();
    }
}

/*
 * Variable asset holding a bool that notifies listeners on every write.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Variables/Bool Variable")]
public class BoolVariable : BaseVariable<bool>
{
}

using UnityEngine;


/// <summary>
/// All the different scriptable objects for the outside objects (like trees or obstacles) inherit from this class.
/// </summary>
[CreateAssetMenu(fileName = "Buildable", menuName = "OutsideObjects/Create Buildable")]
public class OutsideObjectBase : ScriptableObject
{
    [SerializeField] private Category category;
    [SerializeField] private PricedTile tileBase;
    [SerializeField] private PlaceType placeType;

    public PricedTile TileBase => tileBase;
    public Category Category => category;
    public PlaceType PlaceType => placeType;
}

/*
 * Realtor asset: display texts, weekly offers, benefit type, rent and rating boosts, hire price,
 * and the largest shop size the realtor accepts.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Realtor Data")]
public class RealtorData : ScriptableObject
{
    public Sprite Image;
    public string Name;
    public string Slogan;
    public int OffersPerWeek;
    public string Benefit;
    public RealtorBenefit BenefitType;
    public int RentBoost;
    public int RatingBoost;
    public int Price;
    public int MaxShopSize;
}

/*
 * Declares shared enums for categories, comparisons, screens, lot and disaster states and
 * transaction kinds, plus small interfaces for hiding a display and for receiving a raised event
 * with or without a value.
 */
using UnityEngine;

public enum Category
{
    Environment, Deco, Street
}

public enum ComparisonType
{
    Lower, LowerEqual, Equal, Higher, HigherEqual
}

public enum InfoPopupScreens
{
    Overview, Finances, Shops, Marketing
}

public enum NotificationImportance
{
    Low, Normal, High
}

public enum PlaceType
{
    Single, Line, Erase
}

public enum PopupScreens
{
    Rating
}

public enum RealtorBenefit
{
    NoFilters, CategoryFilters, ProductFilters
}

public enum ShoppingPriority
{
    MustHave, Curious
}

public enum LotState
{
    Contract,
    Realtor,
    Offers,
    Empty,
    Unavailable,
    Renovating,
    MovingIn,
    Disaster,
    Destroyed
}

public enum DisasterState
{
    None, Begin, Middle, Full
}

public enum TransactionType
{
    Rent, Commission, Loan, Labor, Realtor, Upkeep, Renovation, Construction, Disaster, Marketing, Other
}

public interface IDisplayInformation
{
    void Hide();
}

public interface IEventListener
{
    void OnEventRaised();
}

/// <summary>
/// The generic form hands the listener a typed value, and a class may implement both forms.
/// </summary>
public interface IEventListener<T>
{
    void OnEventRaised(T value);
}

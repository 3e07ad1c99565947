/*
 * Pairs a realtor with its selected filters, keeping the passed list itself instead of a copy.
 */
using System.Collections.Generic;

public class RealtorContract
{
    public RealtorData Realtor { get; }

    public List<string> SelectedFilters { get; }

    public RealtorContract(RealtorData realtor, List<string> selectedFilters)
    {
        Realtor = realtor;
        SelectedFilters = selectedFilters;
    }
}

/*
 * Computes the mall rating from the lot contracts and publishes it through shared variable assets.
 * Start waits for the end of the first frame, records the available category count and computes an
 * initial rating. It then recalculates whenever a lot is added, an added lot's contract changes,
 * or the empty-contract count changes. Each calculation writes its breakdown into RatingVariable
 * and then calls CalculateMallRating, which keeps a short history to derive a trend before setting
 * the rounded rating.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RatingManager : MonoBehaviour
{
    [SerializeField] IntVariable mallRating;
    [SerializeField] ShopDataList availableShops;
    [SerializeField] LotInformationList lotInformationList;
    [SerializeField] IntVariable mallRatingTrend;
    [SerializeField] RatingVariable ratingVariable;

    int availableCategories;
    float shopsRating;
    List<float> ratingHistory;

    IEnumerator Start()
    {
        // Deferring to the end of the first frame lets every other object's Awake and Start run
        // before the shop and lot lists are read.
        yield return new WaitForEndOfFrame();
        availableCategories = availableShops.CountAvailableCategories();
        ratingVariable.AvailableCategories = availableCategories;
        ratingHistory = new List<float>();
        CalculateShopsRating();

        lotInformationList.ElementAdded.AddListener((LotInformation element) =>
        {
            // Subscribing to each added lot's contract makes later contract edits retrigger the
            // calculation.
            element.ContractData.ContractChanged.AddListener(CalculateShopsRating);
            CalculateShopsRating();
        });

        lotInformationList.EmptyContractsChanged.AddListener((int _) => CalculateShopsRating());
    }

    /// <summary>
    /// The rating is calculated based on how many free places there are, how high the shop's rating is and how many different categories are in the mall
    /// </summary>
    public void CalculateShopsRating()
    {
        float averageShopRating = 0;
        float emptyPercent = 0;
        float categoryDiversity = 0;
        int totalScore = 0;

        var ratedCategories = new HashSet<ShopCategoryData>();
        foreach(var contract in lotInformationList.GetContracts())
        {
            if (contract.ShopData == null)
            {
                // This counts empty lots here, and the variable only becomes a fraction after the
                // loop.
                emptyPercent++;
                continue;
            }
            totalScore += contract.ShopData.rating;
            ratedCategories.Add(contract.ShopData.shopCategoryData);
        }

        if (lotInformationList.CountContracts() > emptyPercent)
        {
            // The divisor is a float, so this is float division. For example, ratings 4 and 3 on 2
            // filled lots give 3.5.
            averageShopRating = totalScore / (lotInformationList.CountContracts() - emptyPercent);
            emptyPercent /= lotInformationList.CountContracts();
            // The used share of categories is shifted by -0.5, so the result ranges from -0.5 to
            // +0.5. For example, 3 of 4 categories gives 0.25.
            categoryDiversity = (float)ratedCategories.Count / availableCategories - .5f;
            ratingVariable.UsedCategories = ratedCategories.Count;
        }
        else
        {
            // With no filled lots the mall counts as fully empty, and the average and diversity
            // stay 0.
            emptyPercent = 1;
            ratingVariable.UsedCategories = 0;
        }
        
        // This equals average * (1 - emptyPercent) + diversity. For example, an average of 3.5, a
        // quarter of lots empty and a diversity of 0.25 gives 3.5 * 0.75 + 0.25 = 2.875.
        shopsRating = averageShopRating -
                       emptyPercent * averageShopRating + 
                       categoryDiversity;

        ratingVariable.AverageShopRating = averageShopRating;
        ratingVariable.EmptyShops = emptyPercent;
        ratingVariable.CategoryVariety = categoryDiversity;

        Debug.Log("shop rating: " + averageShopRating + 
                 " empty shops: " + emptyPercent +
                 " category variety: " + categoryDiversity +
                 " calculated mallRating: " + shopsRating);
        CalculateMallRating();
    }

    private void CalculateMallRating()
    {
        var totalRating = shopsRating;
        ratingHistory.Add(totalRating);
        // Keeps at most the last four ratings, including the current one.
        if(ratingHistory.Count > 4)
        {
            ratingHistory.RemoveAt(0);
        }

        var averageRating = ratingHistory.Average();
        // The trend compares the current value with the history mean: below the mean gives -1,
        // above gives +1, and approximately equal gives 0. The first call always gives 0, since
        // the history then holds only that value.
        if (Mathf.Approximately(averageRating, totalRating))
        {
            mallRatingTrend.Value = 0;
        }
        else if (averageRating > totalRating)
        {
            mallRatingTrend.Value = -1;
        }
        else
        {
            mallRatingTrend.Value = +1;
        }

        // This is set after the trend and after RatingVariable is updated, so mallRating listeners
        // read a matching breakdown. For example, 2.875 is stored as 3.
        mallRating.Value = Mathf.RoundToInt(totalRating);
    }
}

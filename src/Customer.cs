/// <summary>
/// A shopper agent whose goals are to arrive, then to get clothes and shoes.
/// </summary>
public class Customer : GAgent
{
    protected override void Start()
    {
        base.Start();

        //MALL GOALS
        SubGoal s1 = new SubGoal("hasArrived", 1, true);
        // Arriving has weight 4, above the 3 given to clothes and shoes.
        goals.Add(s1, 4);

        SubGoal s2 = new SubGoal("hasClothes", 1, true);
        goals.Add(s2, 3);

        SubGoal s3 = new SubGoal("hasShoes", 1, true);
        goals.Add(s3, 3);
    }
}

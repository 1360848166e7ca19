/// <summary>
/// Five quest kinds, with GoToPlace as the zero default.
/// </summary>
public enum QuestType
{
    GoToPlace = 0,
    EarnMoney = 1,
    CatchFish = 2,
    BuyItem = 3,
    DoSomethingRequiredAmount = 4,
}

public enum ChallengeCoinType
{
    CrescentL,
    CrescentR,
    Coin
}

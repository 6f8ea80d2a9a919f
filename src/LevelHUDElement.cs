public enum LevelHUDElement
{
    CharacterWheel,
    GemHUD,
    CoinHUD,
    All
}

public enum SoundEffects
{
    Player,
    Enemies,
    Collectibles,
    Objects,
    UI
}

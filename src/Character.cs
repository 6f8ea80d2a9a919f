public enum Character
{
    Cardinal,
    Azura,
    Pistachio,
    Banana,
    None
}

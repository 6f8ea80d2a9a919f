namespace EndCard
{
    public enum LevelGrade
    {
        F,
        D,
        C,
        B,
        A,
        S,
        SPlus
    }
}

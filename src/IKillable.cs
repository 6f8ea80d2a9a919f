public interface IKillable
{
    void Kill();
    bool IsDead();
    bool EnvironmentKills();
    bool CanHomingAttack();
}

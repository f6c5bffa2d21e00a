/// <summary>
/// Anything that can take damage in battle: the player and the enemies.
/// </summary>
public interface IDamageable
{
    void Rechieve_Damage(int damage);
}

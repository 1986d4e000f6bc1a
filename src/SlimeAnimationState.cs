/// <summary>
/// Animation states for a slime; declared outside the Dorberen namespace.
/// </summary>
public enum SlimeAnimationState
{
    Idle,
    Walk,
    Jump,
    Attack,
    Damage
}

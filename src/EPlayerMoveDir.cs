/// <summary>
/// Player casts it to int and uses it as the sign of its movement.
/// </summary>
public enum EPlayerMoveDir
{
    Left = -1,
    Idle = 0,
    Right = 1
}

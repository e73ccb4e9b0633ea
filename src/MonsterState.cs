/// <summary>
/// What MonsterController is doing. Idle comes first, so a new monster is Idle until it sees the
/// player or a moving light.
/// </summary>
public enum MonsterState
{
    Idle,
    Wandering,
    FollowingPlayer,
    ChasingLight,
    BlindChasing,
    Dash
}

/// <summary>
/// States a pawn reports, numbered 0, 1 and 2 in this order.
/// </summary>
public enum PawnState
{
    Idle,
    Walking,
    Sprint
}

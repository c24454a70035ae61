/// <summary>
/// The booster the player has picked and not yet used; None when no booster is chosen.
/// </summary>
public enum ChooseProp
{
    None,
    VerElimination,
    HorElimination,
    Hammer,
    Magic
}

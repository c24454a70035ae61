// Stand-in for the Stars FX asset: its starFxController component, of which the game only sets ea,
// the number of stars the effect shows.
using UnityEngine;

public class starFxController : MonoBehaviour
{
    public int ea;
}

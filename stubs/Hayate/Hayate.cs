// Stand-in for the Hayate particle asset's component (a wind/turbulence effect on a particle
// system). Plain: the game only switches it on and off; nothing is simulated.
using UnityEngine;

public class Hayate : MonoBehaviour
{
}

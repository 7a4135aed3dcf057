// Stand-in for the Unity Pro Standard Assets glow image effect: a plain component that can be switched on and off (nothing is rendered).
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
}

using System;
using System.Collections.Generic;
using UnityEngine;

// Unity Pro Standard Assets image effect (not in the project)
public class GlowEffect : MonoBehaviour { }

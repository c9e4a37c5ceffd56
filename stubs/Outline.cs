// Stand-in for the outline highlight component: a MonoBehaviour whose enabled flag is the outline.
using UnityEngine;

public class Outline : MonoBehaviour { }

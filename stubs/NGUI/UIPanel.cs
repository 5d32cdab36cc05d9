// Stand-in for the NGUI widget library: the panel that groups the widgets below it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}

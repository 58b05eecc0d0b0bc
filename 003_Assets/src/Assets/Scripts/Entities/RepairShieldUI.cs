using UnityEngine;

// The repair icon over a base; the Base shows it while it is healed.
public class RepairShieldUI : MonoBehaviour
{
}

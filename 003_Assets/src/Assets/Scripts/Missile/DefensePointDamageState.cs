/*
 * Shows at most one of several damage-stage objects on a defense point model according to its
 * health percent, switching only when the stage changes.
 */
using UnityEngine;

public class DefensePointDamageState : MonoBehaviour
{
    [SerializeField]
    private GameObject[] damageState;
    private float percentForState;

    private int currentState = -1;

    public void SetDamageState(float percent)
    {
        // With N stages, each step covers 1/(N+1). For N=3, 0.6 gives 3 - ceil(2.4) = 0 and 0.2
        // gives 2, while near full health the result is -1, which hides all stages.
        int newState = damageState.Length - Mathf.CeilToInt(percent / percentForState);

        if (newState != currentState)
        {
            currentState = newState;
            ShowDamageState();
        }
    }

    private void Start()
    {
        percentForState = 1.0f / (1.0f + damageState.Length);
        currentState = -1;
    }

    private void ShowDamageState()
    {
        for (var i = 0; i < damageState.Length; i++)
        {
            damageState[i].SetActive(false);
        }

        if (damageState.Length > 0 && currentState >= 0 && currentState < damageState.Length && damageState[currentState] != null)
        {
            damageState[currentState].SetActive(true);
        }
    }
}

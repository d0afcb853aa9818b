/*
 * Relays Unity's OnAnimatorIK calls, with their layer index, to onIKSolve subscribers.
 */
using System;
using UnityEngine;

public class IKSolver : MonoBehaviour
{
    public event Action<int> onIKSolve;

    void OnAnimatorIK(int layerIndex)
    {
        if (onIKSolve != null)
            onIKSolve(layerIndex);
    }

}

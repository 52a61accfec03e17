// Stand-in for RootMotion's Final IK (AimIK, CCDIK and their solvers): keeps the IK weight;
// Update runs the solver's OnPostUpdate hook and poses no bones.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public abstract class IKSolver
    {
        public delegate void UpdateDelegate();

        [Range(0f, 1f)] public float IKPositionWeight = 1f;
        public bool DoUpdate;
        public UpdateDelegate OnPostUpdate;

        public void SetIKPosition(Vector3 position) { }
        public float GetIKPositionWeight() => IKPositionWeight;
        public void SetIKPositionWeight(float weight) { IKPositionWeight = Mathf.Clamp(weight, 0f, 1f); }

        public void Update() { OnPostUpdate?.Invoke(); }
    }

    [Serializable] public class IKSolverAim : IKSolver { }
    [Serializable] public class IKSolverCCD : IKSolver { }

    public abstract class IK : MonoBehaviour
    {
        public abstract IKSolver GetIKSolver();
    }

    public class AimIK : IK
    {
        public IKSolverAim solver = new IKSolverAim();
        public override IKSolver GetIKSolver() => solver;
    }

    public class CCDIK : IK
    {
        public IKSolverCCD solver = new IKSolverCCD();
        public override IKSolver GetIKSolver() => solver;
    }
}

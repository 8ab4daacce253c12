// Stand-in for small libraries bundled with the game: HG array helpers, the kinematic character motor
// and the Rewired input player (no button is pressed unless a test presses it).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HG
{
    public static class ArrayUtils
    {
        public static void ArrayAppend<T>(ref T[] array, in T value)
        {
            int length = array != null ? array.Length : 0;
            Array.Resize(ref array, length + 1);
            array[length] = value;
        }
    }
}

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public Vector3 BaseVelocity;

        public Vector3 TransientPosition => transform.position;

        public void SetPosition(Vector3 position, bool bypassInterpolation = true) => transform.position = position;

        public void SetRotation(Quaternion rotation, bool bypassInterpolation = true) => transform.rotation = rotation;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation, bool bypassInterpolation = true)
        {
            transform.position = position;
            transform.rotation = rotation;
        }

        private void FixedUpdate()
        {
            transform.position += BaseVelocity * Time.fixedDeltaTime;
        }
    }
}

namespace Rewired
{
    public class Player
    {
        public readonly HashSet<int> pressedActions = new HashSet<int>();

        public bool GetButtonDown(int actionId) => pressedActions.Contains(actionId);
    }
}

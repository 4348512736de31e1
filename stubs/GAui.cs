// Stand-in for GUI Animator's GAui: an element is moved out (hidden) until MoveIn, and MoveOut hides it
// again; its GameObject stays active and its scripts keep running.
using System;
using UnityEngine;

public class GAui : MonoBehaviour
{
    [Serializable]
    public class Move
    {
        /// <summary>The move's length in seconds.</summary>
        public float Time = 1;
    }

    public Move m_MoveIn = new Move();
    public bool isMovedIn;

    public void MoveIn() => isMovedIn = true;
    public void MoveOut() => isMovedIn = false;
}

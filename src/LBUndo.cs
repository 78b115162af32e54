/*
 * Declares a serializable class, internal by default, whose instances hold no state.
 */
using UnityEngine;

[System.Serializable]
class LBUndo
{
}

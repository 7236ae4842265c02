/*
 * An empty component type with no members of its own.
 */
using UnityEngine;

[System.Serializable]
public class JumpEffect : MonoBehaviour
{
}

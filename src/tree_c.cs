/*
 * Pairs a tree object with a direction vector, serializable for inspector editing.
 */
using System;
using UnityEngine;

[System.Serializable]
public class tree_c
{
    public GameObject tree;
    public Vector3 dir;
}
